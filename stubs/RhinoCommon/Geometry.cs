// Stand-in for the host application's SDK: points, vectors, lines, planes, arcs, polylines,
// transforms and intersections. The math is computed for real; the value types are blittable so
// that they pass by reference to the native constraints library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321E+308;
        public const double ZeroTolerance = 1.0e-12;

        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;

        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }
}

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d a, double t) => new Point3d(a.X * t, a.Y * t, a.Z * t);
        public static Point3d operator *(double t, Point3d a) => a * t;
        public static Point3d operator /(Point3d a, double t) => new Point3d(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
        public static implicit operator Point3d(Vector3d v) => new Point3d(v.X, v.Y, v.Z);

        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3d(Point3d p) : this(p.X, p.Y, p.Z)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

        /// <summary>
        /// Scales the vector to length 1; false, and the vector unchanged, for a zero vector.
        /// </summary>
        public bool Unitize()
        {
            var length = Length;
            if (length <= RhinoMath.ZeroTolerance)
            {
                return false;
            }
            this = this / length;
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>
        /// The angle between the vectors, 0 to pi; RhinoMath.UnsetValue when one is zero.
        /// </summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize())
            {
                return RhinoMath.UnsetValue;
            }
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, a * b)));
        }

        /// <summary>
        /// The angle from a to b measured counter-clockwise about the plane's normal, 0 to 2 pi.
        /// </summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            var angle = Math.Atan2(b * plane.YAxis, b * plane.XAxis) - Math.Atan2(a * plane.YAxis, a * plane.XAxis);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// 1 for parallel, -1 for anti-parallel, 0 otherwise, within the angle tolerance.
        /// </summary>
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            var angle = VectorAngle(this, other);
            if (angle == RhinoMath.UnsetValue)
            {
                return 0;
            }
            return angle <= angleTolerance ? 1 : angle >= Math.PI - angleTolerance ? -1 : 0;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => a * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Vector3d v && v == this;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Interval
    {
        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }

        public double T0 { get; set; }
        public double T1 { get; set; }
        public double Length => T1 - T0;
        public double Mid => 0.5 * (T0 + T1);

        public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);
    }

    public struct Line
    {
        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }

        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public Vector3d Direction => To - From;
        public double Length => From.DistanceTo(To);

        public Point3d PointAt(double t) => From + Direction * t;

        /// <summary>
        /// The parameter of the point on the infinite line closest to point.
        /// </summary>
        public double ClosestParameter(Point3d point)
        {
            var d = Direction;
            var lengthSquared = d * d;
            return lengthSquared > 0 ? (point - From) * d / lengthSquared : 0;
        }

        public Point3d ClosestPoint(Point3d point, bool limitToFiniteSegment)
        {
            var t = ClosestParameter(point);
            return PointAt(limitToFiniteSegment ? Math.Max(0, Math.Min(1, t)) : t);
        }

        public double DistanceTo(Point3d point, bool limitToFiniteSegment) => point.DistanceTo(ClosestPoint(point, limitToFiniteSegment));

        public void Flip()
        {
            var from = From;
            From = To;
            To = from;
        }

        public bool Transform(Transform xform)
        {
            From = xform * From;
            To = xform * To;
            return true;
        }

        public override string ToString() => $"{From} - {To}";
    }

    public struct Plane
    {
        Point3d _origin;
        Vector3d _xAxis;
        Vector3d _yAxis;
        Vector3d _zAxis;

        /// <summary>
        /// The plane through origin whose x-axis is along xDirection and whose y-axis is in the
        /// plane of the two directions.
        /// </summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            _origin = origin;
            _xAxis = xDirection;
            _xAxis.Unitize();
            _zAxis = Vector3d.CrossProduct(xDirection, yDirection);
            _zAxis.Unitize();
            _yAxis = Vector3d.CrossProduct(_zAxis, _xAxis);
        }

        public Plane(Point3d origin, Vector3d normal)
        {
            var x = Vector3d.CrossProduct(Math.Abs(normal.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis, normal);
            this = new Plane(origin, x, Vector3d.CrossProduct(normal, x));
        }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public static Plane Unset => new Plane { _origin = Point3d.Unset, _xAxis = Vector3d.Unset, _yAxis = Vector3d.Unset, _zAxis = Vector3d.Unset };

        public Point3d Origin { get => _origin; set => _origin = value; }
        public Vector3d XAxis { get => _xAxis; set => _xAxis = value; }
        public Vector3d YAxis { get => _yAxis; set => _yAxis = value; }
        public Vector3d ZAxis { get => _zAxis; set => _zAxis = value; }
        /// <summary>
        /// Only the origin and the z-axis's unit length are checked here, whereas Rhino's
        /// Plane.IsValid also requires the three axes to form an orthonormal, right-handed frame.
        /// </summary>
        public bool IsValid => _origin.IsValid && _zAxis.IsValid && Math.Abs(_zAxis.Length - 1) < 1e-9;

        /// <summary>
        /// Signed distance from the plane to point, positive on the normal's side.
        /// </summary>
        public double DistanceTo(Point3d point) => (point - _origin) * _zAxis;

        public Point3d ClosestPoint(Point3d point) => point - _zAxis * DistanceTo(point);

        public Point3d PointAt(double u, double v) => _origin + _xAxis * u + _yAxis * v;
    }

    public struct Arc
    {
        Plane _plane;
        double _radius;
        Interval _angle;

        public Arc(Plane plane, double radius, double angleRadians)
        {
            _plane = plane;
            _radius = radius;
            _angle = new Interval(0, angleRadians);
        }

        /// <summary>
        /// The arc that starts at start with tangent tangentAtStart and ends at end.
        /// </summary>
        public Arc(Point3d start, Vector3d tangentAtStart, Point3d end)
        {
            var chord = end - start;
            var normal = Vector3d.CrossProduct(tangentAtStart, chord);
            var inward = Vector3d.CrossProduct(normal, tangentAtStart);
            if (!normal.Unitize() || !inward.Unitize())
            {
                this = Unset;
                return;
            }
            this = new Arc(start + inward * (chord * chord / (2 * (chord * inward))), start, tangentAtStart, end);
        }

        /// <summary>
        /// The arc from start through interior to end.
        /// </summary>
        public Arc(Point3d start, Point3d interior, Point3d end)
        {
            var a = interior - start;
            var b = end - start;
            var normal = Vector3d.CrossProduct(a, b);
            var n2 = normal * normal;
            if (n2 <= RhinoMath.ZeroTolerance)
            {
                this = Unset;
                return;
            }
            var center = start + (Vector3d.CrossProduct(normal, a) * (b * b) + Vector3d.CrossProduct(b, normal) * (a * a)) / (2 * n2);
            this = new Arc(center, start, Vector3d.CrossProduct(normal, start - center), end);
        }

        /// <summary>
        /// The arc about center from start, turning towards yDirection, to the angle of end.
        /// </summary>
        Arc(Point3d center, Point3d start, Vector3d yDirection, Point3d end)
        {
            _radius = center.DistanceTo(start);
            _plane = new Plane(center, start - center, yDirection);
            var v = end - center;
            var a = Math.Atan2(v * _plane.YAxis, v * _plane.XAxis);
            _angle = new Interval(0, a < 0 ? a + 2 * Math.PI : a);
        }

        public static Arc Unset => new Arc(Plane.Unset, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public Point3d Center => _plane.Origin;
        public Interval AngleDomain { get => _angle; set => _angle = value; }
        public double Angle => _angle.Length;
        public double AngleDegrees => RhinoMath.ToDegrees(Angle);
        public bool IsValid => _plane.IsValid && RhinoMath.IsValidDouble(_radius) && _radius > 0 && Angle > 0;
        public Point3d StartPoint => PointAt(_angle.T0);
        public Point3d MidPoint => PointAt(_angle.Mid);
        public Point3d EndPoint => PointAt(_angle.T1);

        public Point3d PointAt(double angle) => _plane.Origin + _plane.XAxis * (_radius * Math.Cos(angle)) + _plane.YAxis * (_radius * Math.Sin(angle));

        public Vector3d TangentAt(double angle) => _plane.YAxis * Math.Cos(angle) - _plane.XAxis * Math.Sin(angle);
    }

    public struct Transform
    {
        double[,] _m;

        /// <summary>
        /// A Transform with no matrix, such as default(Transform), reads as the identity here,
        /// whereas in Rhino default(Transform) has every entry zero and the identity must be taken
        /// from Transform.Identity.
        /// </summary>
        double this[int row, int column] => _m == null ? (row == column ? 1 : 0) : _m[row, column];

        /// <summary>
        /// Rotation by angle about the world z-axis through center.
        /// </summary>
        public static Transform Rotation(double angleRadians, Point3d rotationCenter) => Rotation(angleRadians, Vector3d.ZAxis, rotationCenter);

        /// <summary>
        /// Rotation by angle (right-handed) about axis through center.
        /// </summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var a = rotationAxis;
            a.Unitize();
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), t = 1 - c;
            var r = new double[,]
            {
                { t * a.X * a.X + c, t * a.X * a.Y - s * a.Z, t * a.X * a.Z + s * a.Y, 0 },
                { t * a.X * a.Y + s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z - s * a.X, 0 },
                { t * a.X * a.Z - s * a.Y, t * a.Y * a.Z + s * a.X, t * a.Z * a.Z + c, 0 },
                { 0, 0, 0, 1 }
            };
            var p = rotationCenter;
            for (var i = 0; i < 3; i++)
            {
                r[i, 3] = (i == 0 ? p.X : i == 1 ? p.Y : p.Z) - (r[i, 0] * p.X + r[i, 1] * p.Y + r[i, 2] * p.Z);
            }
            return new Transform { _m = r };
        }

        /// <summary>
        /// Only the top three rows are applied, with no division by the homogeneous w that Rhino
        /// performs, so results match Rhino only for affine transforms such as the rotations built
        /// here.
        /// </summary>
        public static Point3d operator *(Transform m, Point3d p) => new Point3d(
            m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
            m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
            m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
    }

    public class Polyline : List<Point3d>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Point3d> points) : base(points)
        {
        }

        public int SegmentCount => Math.Max(0, Count - 1);
        public Point3d First => this[0];
        public Point3d Last => this[Count - 1];

        public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);

        public Line[] GetSegments() => Enumerable.Range(0, SegmentCount).Select(SegmentAt).ToArray();

        public Point3d PointAt(double t)
        {
            var i = Math.Max(0, Math.Min(SegmentCount - 1, (int)Math.Floor(t)));
            return SegmentCount == 0 ? this[0] : SegmentAt(i).PointAt(t - i);
        }
    }

    public enum ComponentIndexType
    {
        InvalidType = 0,
        BrepVertex = 1,
        MeshVertex = 11,
        PolycurveSegment = 31
    }

    public struct ComponentIndex
    {
        int _type;
        int _index;

        public ComponentIndex(ComponentIndexType type, int index)
        {
            _type = (int)type;
            _index = index;
        }

        public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
        public ComponentIndexType ComponentIndexType => (ComponentIndexType)_type;
        public int Index => _index;
        public bool IsUnset() => _type == (int)ComponentIndexType.InvalidType && _index == -1;
    }
}

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        /// <summary>
        /// The parameters of the closest points of the two infinite lines; false when they are
        /// parallel.
        /// </summary>
        public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
        {
            var u = lineA.Direction;
            var v = lineB.Direction;
            var w = lineA.From - lineB.From;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
            var denominator = uu * vv - uv * uv;
            if (Math.Abs(denominator) <= RhinoMath.ZeroTolerance * uu * vv)
            {
                a = b = 0;
                return false;
            }
            a = (uv * vw - vv * uw) / denominator;
            b = (uu * vw - uv * uw) / denominator;
            return true;
        }
    }
}
