// Stand-in for the host application's SDK: geometry objects (points and curves: lines, arcs,
// polylines and poly-curves). A native pointer to a geometry object is a GCHandle pointer to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rhino.Geometry
{
    /// <summary>
    /// A curve gives points through PointAt over its Domain. IsLinear, IsPolyline and PolyCurve's
    /// TryGetPolyline build on the polylines that subclasses return from TryGetPolyline, and
    /// LengthParameter walks the chords that Sample gives. ConstPointer and Interop turn an object
    /// into a GCHandle pointer and back, so a pointer leads back to the same object.
    /// </summary>
    public abstract class GeometryBase
    {
        IntPtr _pointer;

        /// <summary>
        /// The object's native pointer: a GCHandle pointer, made once and kept for the object's
        /// life in this process.
        /// </summary>
        public IntPtr ConstPointer()
        {
            if (_pointer == IntPtr.Zero)
            {
                _pointer = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            }
            return _pointer;
        }

        public abstract GeometryBase Duplicate();
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; set; }

        public override GeometryBase Duplicate() => new Point(Location);
    }

    [Flags]
    public enum CurveSimplifyOptions
    {
        None = 0,
        SplitAtFullyMultipleKnots = 1,
        RebuildLines = 2,
        RebuildArcs = 4,
        RebuildRationals = 8,
        AdjustG1 = 16,
        Merge = 32,
        All = 63
    }

    /// <summary>
    /// A curve over its domain; the subclasses give the points.
    /// </summary>
    public abstract class Curve : GeometryBase
    {
        public abstract Interval Domain { get; }

        public abstract Point3d PointAt(double t);

        public Point3d PointAtStart => PointAt(Domain.T0);
        public Point3d PointAtEnd => PointAt(Domain.T1);

        public virtual int SpanCount => 1;

        public bool IsLinear() => TryGetPolyline(out var polyline) && polyline.All(p => new Line(polyline.First, polyline.Last).DistanceTo(p, false) <= 1e-9);

        public bool IsArc() => TryGetArc(out _);

        public bool IsPolyline() => TryGetPolyline(out _);

        public virtual bool TryGetArc(out Arc arc)
        {
            arc = Arc.Unset;
            return false;
        }

        public virtual bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            return false;
        }

        /// <summary>
        /// No simplification is done here: null, as for a curve that cannot be simplified.
        /// </summary>
        public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians) => null;

        /// <summary>
        /// The parameter at arc length `length` from the start.
        /// </summary>
        public bool LengthParameter(double length, out double t)
        {
            // Length here is measured along the chords that Sample returns, not along the curve
            // itself. For an arc that means 64 chords over its angle domain, a little shorter than
            // the true arc, whereas RhinoCommon's LengthParameter measures the curve's own arc
            // length.
            var polyline = Sample(out var parameters);
            var walked = 0.0;
            for (var i = 0; i < polyline.SegmentCount; i++)
            {
                var segment = polyline.SegmentAt(i).Length;
                if (walked + segment >= length || i == polyline.SegmentCount - 1)
                {
                    var f = segment > 0 ? Math.Max(0, Math.Min(1, (length - walked) / segment)) : 0;
                    t = parameters[i] + f * (parameters[i + 1] - parameters[i]);
                    return length >= 0 && length <= walked + segment + 1e-9;
                }
                walked += segment;
            }
            t = Domain.T0;
            return false;
        }

        /// <summary>
        /// The curve's points at evenly spaced parameters of each span, and those parameters.
        /// </summary>
        protected virtual Polyline Sample(out double[] parameters)
        {
            var domain = Domain;
            parameters = Enumerable.Range(0, 65).Select(i => domain.ParameterAt(i / 64.0)).ToArray();
            return new Polyline(parameters.Select(PointAt));
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line)
        {
            Line = line;
        }

        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to))
        {
        }

        public Line Line { get; set; }

        public override Interval Domain => new Interval(0, Line.Length);

        public override Point3d PointAt(double t) => Line.PointAt(Line.Length > 0 ? t / Line.Length : 0);

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline { Line.From, Line.To };
            return true;
        }

        protected override Polyline Sample(out double[] parameters)
        {
            parameters = new[] { 0, Line.Length };
            return new Polyline { Line.From, Line.To };
        }

        public override GeometryBase Duplicate() => new LineCurve(Line);
    }

    public class ArcCurve : Curve
    {
        public ArcCurve(Arc arc)
        {
            Arc = arc;
        }

        public Arc Arc { get; set; }

        public override Interval Domain => Arc.AngleDomain;

        public override Point3d PointAt(double t) => Arc.PointAt(t);

        public override bool TryGetArc(out Arc arc)
        {
            arc = Arc;
            return true;
        }

        public override GeometryBase Duplicate() => new ArcCurve(Arc);
    }

    public class PolylineCurve : Curve
    {
        Polyline _polyline;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            _polyline = new Polyline(points);
        }

        public override int SpanCount => _polyline.SegmentCount;

        public override Interval Domain => new Interval(0, _polyline.SegmentCount);

        public override Point3d PointAt(double t) => _polyline.PointAt(t);

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(_polyline);
            return true;
        }

        protected override Polyline Sample(out double[] parameters)
        {
            parameters = Enumerable.Range(0, _polyline.Count).Select(i => (double)i).ToArray();
            return new Polyline(_polyline);
        }

        public override GeometryBase Duplicate() => new PolylineCurve(_polyline);
    }

    /// <summary>
    /// A curve that no simpler kind describes; here it is given by its control points and
    /// passes through them (a polyline's shape).
    /// </summary>
    public class NurbsCurve : PolylineCurve
    {
        public NurbsCurve(IEnumerable<Point3d> points) : base(points)
        {
        }

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            return false;
        }

        public override GeometryBase Duplicate()
        {
            base.TryGetPolyline(out var polyline);
            return new NurbsCurve(polyline);
        }
    }

    /// <summary>
    /// Segments joined end to end; segment i covers the parameters i to i + 1.
    /// </summary>
    public class PolyCurve : Curve
    {
        readonly List<Curve> _segments = new List<Curve>();

        public int SegmentCount => _segments.Count;

        public bool Append(Curve curve)
        {
            _segments.Add(curve);
            return true;
        }

        public Curve SegmentCurve(int index) => index >= 0 && index < _segments.Count ? _segments[index] : null;

        public int SegmentIndex(double t) => Math.Max(0, Math.Min(_segments.Count - 1, (int)Math.Floor(t)));

        public double SegmentCurveParameter(double t)
        {
            var i = SegmentIndex(t);
            return _segments[i].Domain.ParameterAt(t - i);
        }

        public override int SpanCount => _segments.Sum(s => s.SpanCount);

        public override Interval Domain => new Interval(0, _segments.Count);

        public override Point3d PointAt(double t) => _segments[SegmentIndex(t)].PointAt(SegmentCurveParameter(t));

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (_segments.Count == 0)
            {
                return false;
            }
            polyline = new Polyline { PointAtStart };
            foreach (var segment in _segments)
            {
                if (!segment.TryGetPolyline(out var part))
                {
                    polyline = null;
                    return false;
                }
                polyline.AddRange(part.Skip(1));
            }
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var copy = new PolyCurve();
            foreach (var segment in _segments)
            {
                copy.Append((Curve)segment.Duplicate());
            }
            return copy;
        }
    }
}

namespace Rhino.Runtime
{
    using Rhino.Geometry;

    public static class Interop
    {
        public static IntPtr NativeGeometryNonConstPointer(GeometryBase geometry) => geometry.ConstPointer();

        /// <summary>
        /// The geometry behind a native pointer (a GCHandle pointer); null for zero.
        /// </summary>
        public static GeometryBase CreateFromNativePointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : GCHandle.FromIntPtr(pointer).Target as GeometryBase;
    }
}
