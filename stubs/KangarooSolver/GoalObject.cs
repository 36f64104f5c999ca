// Stand-in for the third-party particle/goal solver library: what a goal is. A goal refers to
// particles (by their points before it is added to a system, by index after), and each step it
// sets, for each of them, the move that would satisfy it and how strongly it wants that move.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace KangarooSolver
{
    public interface IGoal
    {
        Point3d[] PPos { get; set; }
        int[] PIndex { get; set; }
        Vector3d[] Move { get; set; }
        double[] Weighting { get; set; }

        void Calculate(List<Particle> p);

        object Output(List<Particle> p);
    }

    public abstract class GoalObject : IGoal
    {
        public Point3d[] PPos { get; set; }
        public int[] PIndex { get; set; }
        public Vector3d[] Move { get; set; }
        public double[] Weighting { get; set; }

        /// <summary>
        /// Sets Move (and, if it changes, Weighting) from the particles' current positions.
        /// </summary>
        public abstract void Calculate(List<Particle> p);

        /// <summary>
        /// What the goal hands out once solved; null for a goal that has nothing to hand out.
        /// </summary>
        public virtual object Output(List<Particle> p) => null;

        protected Point3d[] GetCurrentPositions(List<Particle> p) => PIndex.Select(i => p[i].Position).ToArray();

        internal void Setup(Point3d[] points, double strength)
        {
            PPos = points;
            Setup(points.Length, strength);
        }

        internal void Setup(int[] indexes, double strength)
        {
            PIndex = indexes;
            Setup(indexes.Length, strength);
        }

        void Setup(int count, double strength)
        {
            Move = new Vector3d[count];
            Weighting = Enumerable.Repeat(strength, count).ToArray();
        }
    }
}
