// Stand-in for the host's native constraints library: its curve answers, computed from the
// curves given.
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ConstraintsStandIn
{
    public static partial class Library
    {
        const double Tolerance = 0.001;

        /// <summary>
        /// The arc that shows the angle between the two lines: centred where they meet, from the
        /// direction of line one to that of line two (each pointing away from the meeting point),
        /// with a third of the shorter line as radius. False for parallel lines.
        /// </summary>
        static bool GetArc(ref Line lineOne, ref Line lineTwo, ref Plane plane, ref Arc arc)
        {
            if (!Intersection.LineLine(lineOne, lineTwo, out var a, out var b))
            {
                return false;
            }
            var center = lineOne.PointAt(a);
            var one = Away(lineOne, center);
            var two = Away(lineTwo, center);
            var angle = Vector3d.VectorAngle(one, two);
            if (angle == Rhino.RhinoMath.UnsetValue || angle <= 0)
            {
                return false;
            }
            arc = new Arc(new Plane(center, one, two), Math.Min(lineOne.Length, lineTwo.Length) / 3, angle);
            return arc.IsValid;
        }

        static Vector3d Away(Line line, Point3d from) => line.From.DistanceTo(from) > line.To.DistanceTo(from) ? line.From - from : line.To - from;

        /// <summary>
        /// True when line one ends where the arc starts and line two starts where it ends; the
        /// lines are turned to run that way. Otherwise the lines are left as they were.
        /// </summary>
        static bool ValidTangentArc(ref Line lineOne, ref Line lineTwo, ref Arc arc)
        {
            var one = Touching(lineOne, arc.StartPoint, true);
            var two = Touching(lineTwo, arc.EndPoint, false);
            if (!one.HasValue || !two.HasValue)
            {
                return false;
            }
            lineOne = one.Value;
            lineTwo = two.Value;
            return true;
        }

        static Line? Touching(Line line, Point3d point, bool endsThere)
        {
            if ((endsThere ? line.To : line.From).DistanceTo(point) <= Tolerance)
            {
                return line;
            }
            line.Flip();
            return (endsThere ? line.To : line.From).DistanceTo(point) <= Tolerance ? line : (Line?)null;
        }

        /// <summary>
        /// The poly-curve's segment of that index, counting each span of a polyline segment as a
        /// segment of its own, as a new curve; zero when there is none.
        /// </summary>
        static IntPtr CurveFromPolyCurveComponentIndex(IntPtr polyCurve, ref ComponentIndex componentIndex)
        {
            var curve = Rhino.Runtime.Interop.CreateFromNativePointer(polyCurve) as PolyCurve;
            var index = componentIndex.Index;
            for (var i = 0; curve != null && index >= 0 && i < curve.SegmentCount; i++)
            {
                var segment = curve.SegmentCurve(i);
                if (segment is PolylineCurve polylineCurve && polylineCurve.TryGetPolyline(out var polyline))
                {
                    if (index < polyline.SegmentCount)
                    {
                        return new LineCurve(polyline.SegmentAt(index)).ConstPointer();
                    }
                    index -= polyline.SegmentCount;
                }
                else if (index-- == 0)
                {
                    return segment.Duplicate().ConstPointer();
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The points of a curve that can be particles: its polyline's corners, or else its ends,
        /// with points closer than tolerance kept once.
        /// </summary>
        static bool TryGetCurveParticlePoints(IntPtr curvePointer, IntPtr points, double tolerance)
        {
            var curve = Rhino.Runtime.Interop.CreateFromNativePointer(curvePointer) as Curve;
            var list = Obj<List<Point3d>>(points);
            if (curve == null || list == null)
            {
                return false;
            }
            AddParticlePoints(curve, list, tolerance);
            return list.Count > 0;
        }

        static void AddParticlePoints(Curve curve, List<Point3d> list, double tolerance)
        {
            var candidates = curve.TryGetPolyline(out var polyline) ? (IEnumerable<Point3d>)polyline : new[] { curve.PointAtStart, curve.PointAtEnd };
            foreach (var point in candidates)
            {
                if (!list.Any(p => p.DistanceTo(point) <= tolerance))
                {
                    list.Add(point);
                }
            }
        }
    }
}
