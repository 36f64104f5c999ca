// Stand-in for the third-party particle/goal solver library: the goals that the constraints
// plug-in creates. Each computes, from the current positions, the moves that would satisfy it
// with the least motion; a Locator only places a curve's or mesh's points among the particles
// and hands the shape back, rebuilt from where the other goals moved them.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace KangarooSolver.Goals
{
    /// <summary>
    /// Moves shared by the goals: stretching a segment and turning segments about their midpoints.
    /// </summary>
    static class SegmentMoves
    {
        public static void Stretch(Point3d[] pos, Vector3d[] move, int from, int to, double length)
        {
            var direction = pos[to] - pos[from];
            var change = length - direction.Length;
            direction.Unitize(); // a segment of no length has no direction to stretch along
            move[from] = direction * (-0.5 * change);
            move[to] = direction * (0.5 * change);
        }

        public static void Turn(Point3d[] pos, Vector3d[] move, int from, int to, double angle, Vector3d axis)
        {
            var rotation = Transform.Rotation(angle, axis, 0.5 * (pos[from] + pos[to]));
            move[from] = rotation * pos[from] - pos[from];
            move[to] = rotation * pos[to] - pos[to];
        }

        public static double Angle(Point3d[] pos, int a0, int a1, int b0, int b1) => Vector3d.VectorAngle(pos[a1] - pos[a0], pos[b1] - pos[b0]);

        /// <summary>
        /// Turns segments a and b each by half of what brings the angle between them to target.
        /// </summary>
        public static void TurnTo(Point3d[] pos, Vector3d[] move, int a0, int a1, int b0, int b1, double target)
        {
            var current = Angle(pos, a0, a1, b0, b1);
            if (current == RhinoMath.UnsetValue)
            {
                move[a0] = move[a1] = move[b0] = move[b1] = Vector3d.Zero;
                return;
            }
            var a = pos[a1] - pos[a0];
            var axis = Vector3d.CrossProduct(a, pos[b1] - pos[b0]);
            if (!axis.Unitize())
            {
                // Parallel segments: any axis across them turns them apart.
                axis = new Plane(pos[a0], a).XAxis;
            }
            Turn(pos, move, a0, a1, -0.5 * (target - current), axis);
            Turn(pos, move, b0, b1, 0.5 * (target - current), axis);
        }

        public static Point3d[] Ends(Line lineOne, Line lineTwo) => new[] { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To };

        public static void Lines(List<Particle> p, int[] index, out Line lineOne, out Line lineTwo)
        {
            lineOne = new Line(p[index[0]].Position, p[index[1]].Position);
            lineTwo = new Line(p[index[2]].Position, p[index[3]].Position);
        }
    }

    /// <summary>
    /// Brings two points to a rest length, each end moving half of the change.
    /// </summary>
    public class Spring : GoalObject
    {
        readonly double restLength;

        public Spring(Point3d start, Point3d end, double restLength, double strength)
        {
            Setup(new[] { start, end }, strength);
            this.restLength = restLength;
        }

        public Spring(int start, int end, double restLength, double strength)
        {
            Setup(new[] { start, end }, strength);
            this.restLength = restLength;
        }

        public override void Calculate(List<Particle> p) => SegmentMoves.Stretch(GetCurrentPositions(p), Move, 0, 1, restLength);

        public override object Output(List<Particle> p) => new Line(p[PIndex[0]].Position, p[PIndex[1]].Position);
    }

    /// <summary>
    /// Brings the angle from line one's direction to line two's, counter-clockwise about the
    /// plane's normal, to the target (radians), turning each line about its midpoint.
    /// </summary>
    public class SignedAngle : GoalObject
    {
        readonly double targetAngle;
        readonly Plane plane;

        public SignedAngle(Line lineOne, Line lineTwo, double targetAngle, Plane plane, double strength)
        {
            Setup(SegmentMoves.Ends(lineOne, lineTwo), strength);
            this.targetAngle = targetAngle;
            this.plane = plane;
        }

        public SignedAngle(int p0, int p1, int p2, int p3, double targetAngle, Plane plane, double strength)
        {
            Setup(new[] { p0, p1, p2, p3 }, strength);
            this.targetAngle = targetAngle;
            this.plane = plane;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var current = Vector3d.VectorAngle(pos[1] - pos[0], pos[3] - pos[2], plane);
            var change = Math.IEEERemainder(targetAngle - current, 2 * Math.PI);
            SegmentMoves.Turn(pos, Move, 0, 1, -0.5 * change, plane.ZAxis);
            SegmentMoves.Turn(pos, Move, 2, 3, 0.5 * change, plane.ZAxis);
        }

        public void GetLines(List<Particle> p, out Line lineOne, out Line lineTwo) => SegmentMoves.Lines(p, PIndex, out lineOne, out lineTwo);
    }

    /// <summary>
    /// Brings the unsigned angle between two lines' directions (0 to pi) to the target.
    /// </summary>
    public class Angle2 : GoalObject
    {
        readonly double angle;

        public Angle2(Line lineOne, Line lineTwo, double angle, double strength)
        {
            Setup(SegmentMoves.Ends(lineOne, lineTwo), strength);
            this.angle = angle;
        }

        public Angle2(double strength, double angle, int p0, int p1, int p2, int p3)
        {
            Setup(new[] { p0, p1, p2, p3 }, strength);
            this.angle = angle;
        }

        public override void Calculate(List<Particle> p) => SegmentMoves.TurnTo(GetCurrentPositions(p), Move, 0, 1, 2, 3, angle);

        public void GetLines(List<Particle> p, out Line lineOne, out Line lineTwo) => SegmentMoves.Lines(p, PIndex, out lineOne, out lineTwo);
    }

    /// <summary>
    /// Pulls a point to a fixed target.
    /// </summary>
    public class Anchor : GoalObject
    {
        readonly Point3d target;

        public Anchor(Point3d point, double strength)
        {
            Setup(new[] { point }, strength);
            target = point;
        }

        public Anchor(int index, Point3d target, double strength)
        {
            Setup(new[] { index }, strength);
            this.target = target;
        }

        public override void Calculate(List<Particle> p) => Move[0] = target - p[PIndex[0]].Position;
    }

    /// <summary>
    /// Places a polyline's vertices, a line's ends, an arc's start, middle and end or a mesh's
    /// vertices among the particles. It asks for no move (and has no weight), so the shape goes
    /// where the goals sharing its particles take it; Output rebuilds it there.
    /// </summary>
    public class Locator : GoalObject
    {
        readonly Func<Point3d[], object> shape;

        public Locator(PolylineCurve polyline)
            : this(polyline.TryGetPolyline(out var points) ? points.ToArray() : new Point3d[0], p => new Polyline(p))
        {
        }

        public Locator(Line line) : this(new[] { line.From, line.To }, p => new Line(p[0], p[1]))
        {
        }

        public Locator(Arc arc) : this(new[] { arc.StartPoint, arc.MidPoint, arc.EndPoint }, p => new Arc(p[0], p[1], p[2]))
        {
        }

        public Locator(Mesh mesh) : this(mesh.Vertices.ToPoint3dArray(), p => new Grasshopper.Kernel.Types.GH_Mesh(MovedMesh(mesh, p)))
        {
        }

        Locator(Point3d[] points, Func<Point3d[], object> shape)
        {
            Setup(points, 0.0);
            this.shape = shape;
        }

        static Mesh MovedMesh(Mesh mesh, Point3d[] vertices)
        {
            var moved = mesh.DuplicateMesh();
            for (var i = 0; i < vertices.Length; i++)
            {
                moved.Vertices.SetVertex(i, vertices[i]);
            }
            return moved;
        }

        public override void Calculate(List<Particle> p)
        {
        }

        public override object Output(List<Particle> p) => shape(GetCurrentPositions(p));
    }

    /// <summary>
    /// Brings two lines to their mean length.
    /// </summary>
    public class EqualLength : GoalObject
    {
        public EqualLength(Line lineOne, Line lineTwo, double strength)
        {
            Setup(SegmentMoves.Ends(lineOne, lineTwo), strength);
        }

        public EqualLength(int p0, int p1, int p2, int p3, double strength)
        {
            Setup(new[] { p0, p1, p2, p3 }, strength);
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var mean = 0.5 * (pos[0].DistanceTo(pos[1]) + pos[2].DistanceTo(pos[3]));
            SegmentMoves.Stretch(pos, Move, 0, 1, mean);
            SegmentMoves.Stretch(pos, Move, 2, 3, mean);
        }

        /// <summary>
        /// The two lines at the particles' positions; false before the goal has particle indexes.
        /// </summary>
        public bool GetLinesOut(List<Particle> p, out Line lineOne, out Line lineTwo)
        {
            if (PIndex == null)
            {
                lineOne = lineTwo = Line.Unset;
                return false;
            }
            SegmentMoves.Lines(p, PIndex, out lineOne, out lineTwo);
            return true;
        }
    }

    /// <summary>
    /// Brings the angle of each pair (the i-th lines of the two sets) to the pairs' mean angle.
    /// Points are kept per pair as set one's start, set two's start, set one's end, set two's end.
    /// </summary>
    public class EqualAngle : GoalObject
    {
        public EqualAngle(List<Line> lineSetOne, List<Line> lineSetTwo, double strength)
        {
            Setup(lineSetOne.Zip(lineSetTwo, (a, b) => new[] { a.From, b.From, a.To, b.To }).SelectMany(points => points).ToArray(), strength);
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var pairs = Enumerable.Range(0, pos.Length / 4).Select(i => 4 * i).ToArray();
            var mean = pairs.Average(i => SegmentMoves.Angle(pos, i, i + 2, i + 1, i + 3));
            foreach (var i in pairs)
            {
                SegmentMoves.TurnTo(pos, Move, i, i + 2, i + 1, i + 3, mean);
            }
        }
    }

    /// <summary>
    /// Moves the points onto their best-fit line: through their centroid along the direction in
    /// which they spread most.
    /// </summary>
    public class CoLinear : GoalObject
    {
        public CoLinear(List<Point3d> points, double strength)
        {
            Setup(points.ToArray(), strength);
        }

        public CoLinear(List<int> indexes, double strength)
        {
            Setup(indexes.ToArray(), strength);
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var centroid = new Point3d(pos.Average(x => x.X), pos.Average(x => x.Y), pos.Average(x => x.Z));
            var spread = pos.Select(x => x - centroid).ToArray();
            var axis = pos[pos.Length - 1] - pos[0];
            if (!axis.Unitize())
            {
                axis = Vector3d.XAxis;
            }
            // Power iteration on the points' scatter: the axis turns to the widest spread.
            for (var k = 0; k < 50; k++)
            {
                var next = Vector3d.Zero;
                foreach (var v in spread)
                {
                    next += v * (v * axis);
                }
                if (!next.Unitize())
                {
                    break;
                }
                axis = next;
            }
            for (var i = 0; i < pos.Length; i++)
            {
                Move[i] = axis * (spread[i] * axis) - spread[i];
            }
        }
    }

    /// <summary>
    /// Brings line two's length to ratio times line one's, by the nearest pair of such lengths.
    /// </summary>
    public class LengthRatio : GoalObject
    {
        readonly double ratio;

        public LengthRatio(Line lineOne, Line lineTwo, double ratio, double strength)
        {
            Setup(SegmentMoves.Ends(lineOne, lineTwo), strength);
            this.ratio = ratio;
        }

        public LengthRatio(int p0, int p1, int p2, int p3, double ratio, double strength)
        {
            Setup(new[] { p0, p1, p2, p3 }, strength);
            this.ratio = ratio;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var lengthOne = (pos[0].DistanceTo(pos[1]) + ratio * pos[2].DistanceTo(pos[3])) / (1 + ratio * ratio);
            SegmentMoves.Stretch(pos, Move, 0, 1, lengthOne);
            SegmentMoves.Stretch(pos, Move, 2, 3, ratio * lengthOne);
        }
    }

    /// <summary>
    /// Moves the points onto a fixed (endless) line.
    /// </summary>
    public class OnLine : GoalObject
    {
        readonly Line line;

        public OnLine(Point3d[] points, Line line, double strength)
        {
            Setup(points, strength);
            this.line = line;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            for (var i = 0; i < pos.Length; i++)
            {
                Move[i] = line.ClosestPoint(pos[i], false) - pos[i];
            }
        }
    }

    /// <summary>
    /// Turns a line about its midpoint, keeping its length, to run along the direction (or
    /// against it, whichever is nearer).
    /// </summary>
    public class Direction2 : GoalObject
    {
        readonly Vector3d direction;

        public Direction2(Line line, Vector3d direction, double strength)
        {
            Setup(new[] { line.From, line.To }, strength);
            this.direction = direction;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var along = pos[1] - pos[0];
            var unit = along * direction < 0 ? -direction : direction;
            if (!unit.Unitize())
            {
                return;
            }
            var mid = 0.5 * (pos[0] + pos[1]);
            Move[0] = mid - unit * (0.5 * along.Length) - pos[0];
            Move[1] = mid + unit * (0.5 * along.Length) - pos[1];
        }
    }

    /// <summary>
    /// Moves the points onto a fixed plane.
    /// </summary>
    public class OnPlane : GoalObject
    {
        readonly Plane plane;

        public OnPlane(List<Point3d> points, Plane plane, double strength)
        {
            Setup(points.ToArray(), strength);
            this.plane = plane;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            for (var i = 0; i < pos.Length; i++)
            {
                Move[i] = plane.ClosestPoint(pos[i]) - pos[i];
            }
        }
    }

    /// <summary>
    /// Brings two points together at their midpoint.
    /// </summary>
    public class Coincident : GoalObject
    {
        public Coincident(Point3d pointOne, Point3d pointTwo, double strength)
        {
            Setup(new[] { pointOne, pointTwo }, strength);
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var mid = 0.5 * (pos[0] + pos[1]);
            Move[0] = mid - pos[0];
            Move[1] = mid - pos[1];
        }
    }

    /// <summary>
    /// Keeps a point (slot 0) at parameter t (0 at the start, 1 at the end) of the line between
    /// two particles (slots 1 and 2): the least motion of all three that makes
    /// point = (1 - t) start + t end.
    /// </summary>
    public class LineAtParameter : GoalObject
    {
        readonly double t;

        public LineAtParameter(Point3d point, Line line, double t, double strength)
        {
            Setup(new[] { point, line.From, line.To }, strength);
            this.t = t;
        }

        public override void Calculate(List<Particle> p)
        {
            var pos = GetCurrentPositions(p);
            var miss = (pos[0] - new Line(pos[1], pos[2]).PointAt(t)) / (1 + (1 - t) * (1 - t) + t * t);
            Move[0] = -miss;
            Move[1] = (1 - t) * miss;
            Move[2] = t * miss;
        }
    }
}
