/*
 * A Kangaroo goal that pulls two lines toward parallel by moving each line's endpoints sideways,
 * relative to the average of their directions, by equal and opposite amounts.
 */
using Rhino.Geometry;

using System.Collections.Generic;

namespace ConstraintsUI.KangarooWrapper
{
    public class ParallelGoal : KangarooSolver.GoalObject
    {
        public ParallelGoal(Line LA, Line LB, double k)
        {
            PPos = new Point3d[] { LA.From, LA.To, LB.From, LB.To };
            Move = new Vector3d[4];
            Weighting = new double[] { k, k, k, k };
        }

        public override void Calculate(List<KangarooSolver.Particle> p)
        {
            Point3d[] pos = GetCurrentPositions(p);

            Vector3d A13 = pos[1] - pos[0];
            Vector3d A24 = pos[3] - pos[2];

            Vector3d mid = A13 * A24 > 0 ? A13 + A24 : A13 - A24; // one of the lines is flipped...
            mid.Unitize();

            // Example: A13 (1,0,0) and A24 (0,1,0) have a zero dot product, so mid is (1,-1,0),
            // which unitizes to about (0.707,-0.707,0). Move[0] then comes out as (0.125,0.125,0),
            // and Move[1] is its opposite.
            Move[0] = 0.25 * (A13 - mid * (A13 * mid)); // component of A13 perpendicular to mid
            Move[1] = -Move[0];
            Move[2] = 0.25 * (A24 - mid * (A24 * mid)); // component of A24 perpendicular to mid
            Move[3] = -Move[2];

        }
    }
}
