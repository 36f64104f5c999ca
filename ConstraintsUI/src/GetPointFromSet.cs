/*
 * Lets the user pick one point out of a fixed array. While the cursor moves, it draws every
 * candidate and a line to the one nearest the cursor. TryGetIndex runs the point prompt and maps
 * the picked location to the nearest candidate's index.
 */
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace ConstraintsUI
{
    class GetPointFromSet : Rhino.Input.Custom.GetPoint
    {
        Rhino.Geometry.Point3d[] pts;
        System.Drawing.Color drawColor = System.Drawing.Color.FromArgb(0, 0, 255);

        public GetPointFromSet(Point3d[] pts)
        {
            this.pts = pts;
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            var closestdist = Double.MaxValue;
            var closestIndex = -1;

            for (int i = 0; i < pts.Length; i++)
            {
                var dist = e.CurrentPoint.DistanceTo(pts[i]);
                if (dist < closestdist)
                {
                    closestIndex = i;
                    closestdist = dist;
                }
                e.Display.DrawPoint(pts[i], PointStyle.RoundActivePoint, 6, drawColor);
            }

            if (closestIndex != -1)
            {
                e.Display.DrawLine(new Line(e.CurrentPoint, pts[closestIndex]), drawColor, 1);
            }
        }

        /// <summary>
        /// Ties keep the lower index because the test is strict. For example, candidates (0,0,0)
        /// and (10,0,0) with a pick at (6,0,0) give distances 6 and 4, so index becomes 1. Returns
        /// false with -1 when the prompt yields no point or the array is empty.
        /// </summary>
        public bool TryGetIndex(out int index)
        {
            index = -1;
            if (this.Get() != GetResult.Point)
                return false;

            var pt = Point();

            var closestdist = Double.MaxValue;

            for (int i = 0; i < pts.Length; i++)
            {
                var dist = pt.DistanceTo(pts[i]);
                if (dist < closestdist)
                {
                    index = i;
                    closestdist = dist;
                }
            }

            return (index != -1);
        }
    }
}
