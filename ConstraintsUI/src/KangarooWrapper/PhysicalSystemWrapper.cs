/*
 * Collects Kangaroo goals and their particles in one PhysicalSystem and runs a bounded solve.
 * Goals get particles assigned by position, get fresh particles, or come with indices already set.
 * Solve anchors each particle that has no anchor yet at its current position and then steps the
 * system. IsSolved then checks the last moves of every goal that is not an anchor against the
 * particle tolerance.
 */
using KangarooSolver;

using Rhino.Geometry;

using System;
using System.Collections.Generic;

namespace ConstraintsUI.KangarooWrapper
{
    internal class PhysicalSystemWrapper
    {
        private const double solverTolerance = 0.0000000001;
        private const int maxIterations = 30;
        private double particleTolerance = 0.001;

        public PhysicalSystem PhysicalSystem { get; private set; } = new PhysicalSystem();
        private List<DecayingAnchor> anchors = new List<DecayingAnchor>();
        private List<IGoal> goals = new List<IGoal>();

        public PhysicalSystemWrapper(double particleTolerance)
        {
            this.particleTolerance = particleTolerance;
        }

        public void AddGoal(GoalObject goal)
        {
            goals.Add(goal);
            PhysicalSystem.AssignPIndex(goal, particleTolerance);
        }

        /// <summary>
        /// Adds a new particle of mass 1.0 for each point, even where another particle sits at the
        /// same place. Its index is the particle count right after it is added.
        /// </summary>
        public void AddGoalUnique(GoalObject goal)
        {
            goals.Add(goal);
            goal.PIndex = new int[goal.PPos.Length];
            for (int i = 0; i < goal.PPos.Length; i++)
            {
                PhysicalSystem.AddParticle(goal.PPos[i], 1.0);
                goal.PIndex[i] = PhysicalSystem.ParticleCount() - 1;
            }
        }

        /// <summary>
        /// The goal must already carry PIndex values that refer to particles in PhysicalSystem.
        /// </summary>
        public void AddGoalNoPIndexAssignment(GoalObject goal)
        {
            goals.Add(goal);
        }

        public bool Solve()
        {
            bool result = false;
            if (goals.Count > 0)
            {
                // Starting at anchors.Count gives anchors only to particles added since the last
                // Solve, so repeated calls do not stack anchors on a particle.
                for (int i = anchors.Count; i < PhysicalSystem.Particles.Count; i++)
                {
                    // The anchor takes particle i itself; a match by position could pick another
                    // particle at the same place.
                    DecayingAnchor anchor = new DecayingAnchor(PhysicalSystem.Particles[i].Position);
                    anchor.PIndex = new[] { i };
                    AddGoalNoPIndexAssignment(anchor);
                    anchors.Add(anchor);
                }
                try
                {
                    // Stops once GetvSum drops to solverTolerance or after 30 steps. A true result
                    // means no exception was thrown, not that the goals are met; IsSolved reports
                    // that.
                    int iterations = 0;
                    do
                    {
                        PhysicalSystem.Step(goals, false, solverTolerance);
                        iterations++;
                    } while (PhysicalSystem.GetvSum() > solverTolerance  && iterations < maxIterations);
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }
               
            }
            return result;
        }

        /// <summary>
        /// Anchor goals are skipped, and with no other goals this returns true.
        /// </summary>
        public bool IsSolved()
        {
            foreach (var goal in goals)
            {
                if (goal is DecayingAnchor)
                {
                    continue;
                }
                if (!GoalSolved(goal))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the Move vectors from the goal's last calculation. For example, with a
        /// particleTolerance of 0.001, a move of length 0.002 counts as unsolved.
        /// </summary>
        bool GoalSolved(IGoal goal)
        {
            foreach(var move in goal.Move)
            {
                if(move.Length>particleTolerance)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
