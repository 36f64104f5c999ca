using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

namespace ConstraintsUI.KangarooWrapper
{
    public class TangentArc : KangarooSolver.GoalObject
    {
        public TangentArc(Point3d[] pts, double K)
        {
            PPos = pts;
            Move = new Vector3d[4];
            Weighting = new double[] { K, K, K, K };
        }

        /// <summary>
        /// Sets PIndex directly and no PPos, so this goal fits AddGoalNoPIndexAssignment.
        /// </summary>
        public TangentArc(int P0, int P1, int P2, int P3, double K)
        {
            PIndex = new int[] { P0, P1, P2, P3 };
            Move = new Vector3d[4];
            Weighting = new double[] { K, K, K, K };
        }

        public override void Calculate(List<KangarooSolver.Particle> p)
        {
            Point3d[] pos = GetCurrentPositions(p);

            Line A01 = new Line(pos[0], pos[1]);
            Line A23 = new Line(pos[2], pos[3]);
            Vector3d A = A01.Direction;
            Vector3d B = A23.Direction;

            double angle = Vector3d.VectorAngle(A, B) / Math.PI; //normalized in [0,1]

            double v1, v2;
            Intersection.LineLine(A01, A23, out v1, out v2);
            Point3d C = A01.PointAt(v1);

            Vector3d toCfromA = new Vector3d(C - pos[1]);
            Vector3d toCfromB = new Vector3d(C - pos[2]);

            A.Unitize();
            B.Unitize();

            // baseDotA is how far the crossing point C lies ahead of particle 1 along line A, and
            // baseDotB is how far C lies behind particle 2 along line B.
            double baseDotA = toCfromA * A;
            double baseDotB = -toCfromB * B;

            double avgBaseDot = 0.5 * (baseDotA + baseDotB);

            // With baseDotA 2 and baseDotB 4, the average is 3, which gives factors of -0.00625
            // (particle 1 moves away from C) and 0.003125 (particle 2 moves toward C).
            Vector3d moveA = toCfromA * 0.0125 * (1.0 - (avgBaseDot / baseDotA));
            Vector3d moveB = toCfromB * 0.0125 * (1.0 - (avgBaseDot / baseDotB));

            // Rotates each line a quarter turn about the world Z axis through its inner end point,
            // so the same steps now even out the distances to where the perpendiculars cross.
            A01.Transform(Transform.Rotation(0.5 * Math.PI, pos[1]));
            A23.Transform(Transform.Rotation(-0.5 * Math.PI, pos[2]));

            A = A01.Direction;
            B = A23.Direction;
            Intersection.LineLine(A01, A23, out v1, out v2);
            C = A01.PointAt(v1);

            toCfromA = new Vector3d(C - pos[1]);
            toCfromB = new Vector3d(C - pos[2]);

            A.Unitize();
            B.Unitize();

            baseDotA = toCfromA * A;
            baseDotB = -toCfromB * B;

            avgBaseDot = 0.5 * (baseDotA + baseDotB);

            Vector3d moveAPerp = toCfromA * 0.0125 * (1.0 - (avgBaseDot / baseDotA));
            Vector3d moveBPerp = toCfromB * 0.0125 * (1.0 - (avgBaseDot / baseDotB));

            // angle is near 0 when the lines point the same way and their crossing is far off, so
            // there the perpendicular result dominates. Calculate never writes Move[0] or Move[3],
            // which start at zero.
            Move[1] = (angle) * moveA + (1 - angle) * moveAPerp;
            Move[2] = (angle) * moveB + (1 - angle) * moveBPerp;
        }

        public override object Output(List<KangarooSolver.Particle> p)
        {
            return new Arc(p[PIndex[1]].Position, p[PIndex[1]].Position - p[PIndex[0]].Position, p[PIndex[2]].Position);
        }
    }
}
