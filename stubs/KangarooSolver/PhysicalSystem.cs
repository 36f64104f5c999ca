// Stand-in for the third-party particle/goal solver library: the system of particles that goals
// act on. Each step lets every goal compute its moves from the current positions, then moves each
// particle by the weighted average of the moves that act on it, until the moves die away.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;

namespace KangarooSolver
{
    public class Particle
    {
        internal Particle(Point3d position, double mass)
        {
            Position = position;
            Mass = mass;
        }

        public Point3d Position { get; internal set; }

        /// <summary>
        /// A heavier particle moves less for the same averaged move.
        /// </summary>
        internal double Mass { get; }

        /// <summary>
        /// The particle's move in the last step.
        /// </summary>
        internal Vector3d Velocity { get; set; }
    }

    public class PhysicalSystem
    {
        double vSum;

        /// <summary>
        /// The share of a particle's last move that its next move keeps while both go the same way.
        /// </summary>
        const double Momentum = 0.5;

        public List<Particle> Particles { get; } = new List<Particle>();

        /// <summary>
        /// Appends a particle, so its index is the count before the call.
        /// </summary>
        public void AddParticle(Point3d position, double mass) => Particles.Add(new Particle(position, mass));

        public int ParticleCount() => Particles.Count;

        /// <summary>
        /// Gives each of the goal's points the index of the nearest particle closer than
        /// tolerance, or of a new particle added there. A goal built from particle indexes (no
        /// points) keeps its indexes.
        /// </summary>
        public void AssignPIndex(IGoal goal, double tolerance)
        {
            if (goal.PPos == null)
            {
                return;
            }
            goal.PIndex = goal.PPos.Select(point => FindOrAddParticle(point, tolerance)).ToArray();
        }

        int FindOrAddParticle(Point3d point, double tolerance)
        {
            var found = -1;
            var nearest = tolerance;
            for (var i = 0; i < Particles.Count; i++)
            {
                var distance = Particles[i].Position.DistanceTo(point);
                if (distance < nearest)
                {
                    nearest = distance;
                    found = i;
                }
            }
            if (found < 0)
            {
                AddParticle(point, 1.0);
                found = Particles.Count - 1;
            }
            return found;
        }

        /// <summary>
        /// One step: every goal computes its moves (on several threads when parallel), then each
        /// particle moves by the weighted average of its goals' moves, divided by its mass, plus
        /// half its last move when that goes the same way (so the goals that are already met and
        /// ask for no move slow the others less). A move not longer than tolerance is not made.
        /// </summary>
        public void Step(List<IGoal> goals, bool parallel, double tolerance)
        {
            if (parallel)
            {
                Parallel.ForEach(goals, goal => goal.Calculate(Particles));
            }
            else
            {
                goals.ForEach(goal => goal.Calculate(Particles));
            }

            var moves = new Vector3d[Particles.Count];
            var weights = new double[Particles.Count];
            foreach (var goal in goals)
            {
                for (var i = 0; i < goal.PIndex.Length; i++)
                {
                    moves[goal.PIndex[i]] += goal.Move[i] * goal.Weighting[i];
                    weights[goal.PIndex[i]] += goal.Weighting[i];
                }
            }

            vSum = 0;
            for (var i = 0; i < Particles.Count; i++)
            {
                var move = weights[i] > 0 ? moves[i] / (weights[i] * Particles[i].Mass) : Vector3d.Zero;
                move += move * Particles[i].Velocity > 0 ? Particles[i].Velocity * Momentum : Vector3d.Zero;
                Particles[i].Velocity = move.Length > tolerance ? move : Vector3d.Zero;
                Particles[i].Position += Particles[i].Velocity;
                vSum += Particles[i].Velocity * Particles[i].Velocity;
            }
        }

        /// <summary>
        /// The sum of the particles' squared velocities (their moves in the last step); 0 once
        /// settled.
        /// </summary>
        public double GetvSum() => vSum;

        /// <summary>
        /// What the goal hands out at the particles' current positions.
        /// </summary>
        public object GetOutput(IGoal goal) => goal.Output(Particles);
    }
}
