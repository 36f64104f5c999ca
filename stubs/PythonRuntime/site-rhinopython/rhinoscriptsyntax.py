"""
Stand-in for the host application's script library rhinoscriptsyntax, shipped to the Python
language (RhinoCPython) in site-rhinopython.zip. It has only the functions that the language's templates
and starter text call. Messages and prompts go through the host SDK (RhinoCommon): its message box
and its command line. The geometry is computed here, and the objects added are kept by id in this
module: the SDK stand-in adds only line and arc objects.
"""
import clr

clr.AddReference("RhinoCommon")
import System
import Rhino

_objects = {}


def _add(kind, **data):
    object_id = System.Guid.NewGuid()
    _objects[object_id] = dict(kind=kind, **data)
    return object_id


def _point(point):
    x, y, z = (list(point) + [0.0, 0.0, 0.0])[:3]
    return (float(x), float(y), float(z))


def MessageBox(message, buttons=0, title=""):
    """Shows the message; returns 1, the OK button."""
    Rhino.UI.Dialogs.ShowMessage(str(message), title, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Warning)
    return 1


def AddCircle(plane_or_center, radius):
    """A circle of the radius about the point, in the world XY plane; its id, or None."""
    if radius <= 0:
        return None
    return _add("circle", center=_point(plane_or_center), radius=float(radius))


def AddLine(start, end):
    """A line between two points; its id, or None when they are the same point."""
    start, end = _point(start), _point(end)
    if start == end:
        return None
    return _add("line", start=start, end=end)


def AddInterpCurve(points, degree=3):
    """A curve through the points (at least two); its id, or None."""
    points = [_point(p) for p in points]
    if len(points) < 2:
        return None
    return _add("curve", points=points, degree=degree)


def LineLineIntersection(lineA, lineB, planar=True):
    """The closest points of two lines (ids or pairs of points) as a tuple of two points; None when
    the lines are parallel."""
    def ends(line):
        if line in _objects:
            return _objects[line]["start"], _objects[line]["end"]
        return _point(line[0]), _point(line[1])

    (a0, a1), (b0, b1) = ends(lineA), ends(lineB)
    u = [a1[i] - a0[i] for i in range(3)]
    v = [b1[i] - b0[i] for i in range(3)]
    w = [a0[i] - b0[i] for i in range(3)]
    def dot(p, q):
        return sum(p[i] * q[i] for i in range(3))

    a, b, c, d, e = dot(u, u), dot(u, v), dot(v, v), dot(u, w), dot(v, w)
    denominator = a * c - b * b
    if abs(denominator) < 1e-12:
        return None
    s, t = (b * e - c * d) / denominator, (a * e - b * d) / denominator
    return (tuple(a0[i] + s * u[i] for i in range(3)), tuple(b0[i] + t * v[i] for i in range(3)))


def _get(message, default, minimum, maximum, parse):
    prompt = message or "Number"
    if default is not None:
        prompt += " <%s>" % default
    while True:
        Rhino.RhinoApp.Write(prompt + ": ")
        word = Rhino.RhinoApp.ReadCommandLineWord()
        if word is None:
            return None
        if word == "":
            return default
        try:
            value = parse(word)
        except ValueError:
            Rhino.RhinoApp.WriteLine("Invalid number: " + word)
            continue
        if (minimum is not None and value < minimum) or (maximum is not None and value > maximum):
            Rhino.RhinoApp.WriteLine("Number out of range: " + word)
            continue
        return value


def GetReal(message="Number", number=None, minimum=None, maximum=None):
    """A number typed on the command line; an empty line takes the default, end of input None."""
    return _get(message, number, minimum, maximum, float)


def GetInteger(message=None, number=None, minimum=None, maximum=None):
    """A whole number typed on the command line; an empty line takes the default, end of input None."""
    return _get(message, number, minimum, maximum, int)
