/*
 * Exposes Kangaroo goal construction, solving and result readback as handlers that each take a
 * NamedParametersEventArgs, read their inputs by string key and write results back under other
 * keys. Solver systems and goal objects live in two static dictionaries keyed by fresh Guids, and
 * callers hold only those ids. A typical sequence is: create a physical system; create goals from
 * geometry or from existing particle indices; add them to a system; solve; then call the matching
 * getter with both ids to rebuild lines, arcs or meshes from the solved particle positions. When
 * an input key is missing, an id lookup fails or a type test fails, a handler returns without
 * setting any output, so callers must treat an absent output key as failure. Goals and systems are
 * released separately, and neither release touches the other dictionary.
 */
using ConstraintsNativeMethods;
using Grasshopper.Kernel.Types;
using KangarooSolver;
using KangarooSolver.Goals;
using Rhino.Geometry;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConstraintsUI.KangarooWrapper
{
    /// <summary>
    /// Holds no instance state; all state is in the two dictionaries declared at the bottom, which
    /// every handler reads or writes.
    /// </summary>
    static class KangarooWrapper
    {
        #region Class LifeCycle

        /// <summary>
        /// Builds a new solver wrapper with the caller's particleTolerance and returns its id under
        /// physicalSystemId. Without a particleTolerance value nothing is created and
        /// physicalSystemId is left unset, which is the only failure signal the caller gets.
        /// </summary>
        public static void CreatePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetDouble("particleTolerance", out double particleTolerance))
            {
                var newId = Guid.NewGuid();
                physicalSystems.Add(newId, new PhysicalSystemWrapper(particleTolerance));
                args.Set("physicalSystemId", newId);
            }
        }

        /// <summary>
        /// Drops the system from the registry. An unknown or already released id is ignored,
        /// because Dictionary.Remove just returns false. Goals that were added to the system stay
        /// in goalObjects under their own ids.
        /// </summary>
        public static void ReleasePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid id))
            {
                physicalSystems.Remove(id);
            }
        }

        /// <summary>
        /// Forgets a goal id only. Nothing here calls into any system the goal was added to, so the
        /// id-based getters stop working for this goal, but the goal object itself is not detached
        /// from those systems.
        /// </summary>
        public static void ReleaseGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid id))
            {
                goalObjects.Remove(id);
            }
        }

        #endregion Class LifeCycle


        #region Common Physical System Methods


        /// <summary>
        /// This and the next two handlers share the same lookup of both ids and differ only in
        /// which PhysicalSystemWrapper method receives the goal. If either id is unknown, nothing
        /// is added and no output key is written, so success and failure look the same to the
        /// caller.
        /// </summary>
        public static void AddGoalToPhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                wrapper.AddGoal(goal);
            }
        }

        /// <summary>
        /// Same id checks as AddGoalToPhysicalSystem; the goal is handed to AddGoalUnique instead.
        /// </summary>
        public static void AddGoalToPhysicalSystemUnique(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                wrapper.AddGoalUnique(goal);
            }
        }

        /// <summary>
        /// Same id checks again; the goal is routed to AddGoalNoPIndexAssignment, which matters for
        /// goals whose PIndex values were already set through the index-based constructors or
        /// GoalSetPIndex.
        /// </summary>
        public static void AddGoalNoPIndexAssignment(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                wrapper.AddGoalNoPIndexAssignment(goal);
            }
        }

        /// <summary>
        /// Runs the wrapper's Solve and reports its boolean under success. An unknown id leaves
        /// success unset rather than false, so a caller must not read a missing key as either
        /// outcome.
        /// </summary>
        public static void SolvePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if(args.TryGetGuid("physicalSystemId", out Guid id)
                && physicalSystems.TryGetValue(id, out var wrapper))
            {
                bool success = wrapper.Solve();
                args.Set("success", success);
            }
        }

        /// <summary>
        /// Reports the wrapper's IsSolved under solved without calling Solve; an unknown system id
        /// leaves solved unset.
        /// </summary>
        public static void PhysicalSystemIsSolved(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid id)
                && physicalSystems.TryGetValue(id, out var wrapper))
            {
                args.Set("solved", wrapper.IsSolved());
            }
        }

        #endregion Common Physical System Methods


        #region Particles

        /// <summary>
        /// Adds one particle at point and returns where it sits in the particle list. The index is
        /// taken as ParticleCount() - 1, the last slot after the add: an empty system gives count 1
        /// and index 0, a system that already held 5 particles returns 5.
        /// </summary>
        public static void PhysicalSystemAddParticle(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid id)
                && physicalSystems.TryGetValue(id, out var wrapper)
                && args.TryGetPoint("point", out Point3d particle))
            {
                // The second argument is the fixed 1.0 for every particle added through this
                // handler.
                wrapper.PhysicalSystem.AddParticle(particle, 1.0);
                int index = wrapper.PhysicalSystem.ParticleCount() - 1;
                args.Set("index", index);
            }
        }
        #endregion Particles
        #region Circle Map Utilities

        /// <summary>
        /// Returns PPos from the goal itself; no physical system is consulted, so the result does
        /// not depend on any solve.
        /// </summary>
        public static void GoalGetPPos(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                args.Set("ppos", goal.PPos);
            }
        }

        /// <summary>
        /// Converts each int particle index to uint before returning it under pindex. The cast is
        /// unchecked, so an index of -1 comes back as 4294967295, while 0, 3 or 17 come back
        /// unchanged.
        /// </summary>
        public static void GoalGetPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                var pIndex_uint = goal.PIndex.Select(x => (uint)x).ToArray();
                args.Set("pindex", pIndex_uint);
            }
        }

        /// <summary>
        /// Overwrites a single entry of the goal's PIndex array in place. index must satisfy 0
        /// &lt;= index &lt; PIndex.Length: with a PIndex of length 4, index 4 or -1 is refused and
        /// rc is left unset. Nothing here checks newPIndex against any system's particle count; it
        /// is used as is whenever a getter later indexes Particles with it.
        /// </summary>
        public static void GoalSetPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && args.TryGetInt("index", out int index)
                && args.TryGetInt("pindex", out int newPIndex)
                && index >= 0 && index < goal.PIndex.Length)
            {
                goal.PIndex[index] = newPIndex;

                // rc is set only on this path; failure is signalled by its absence, never by
                // false.
                args.Set("rc", true);
            }
        }

        #endregion Circle Map Utilities
        #region Length

        /// <summary>
        /// Builds a spring between the line's endpoints with the requested target length and a
        /// fixed 1.0 as the last argument. The goal is only registered here and belongs to no
        /// system until one of the Add handlers is called with its id.
        /// </summary>
        public static void CreateLengthGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("line", out Line line)
                && args.TryGetDouble("targetLength", out double targetLength))
            {
                var spring = new Spring(line.From, line.To, targetLength, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, spring);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index-based twin of CreateLengthGoal: the spring refers to two particles by index
        /// instead of carrying points. The indices are not validated here; they must name particles
        /// in whichever system the goal is later added to.
        /// </summary>
        public static void CreateLengthGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("indexOne", out int indexOne)
                && args.TryGetInt("indexTwo", out int indexTwo)
                && args.TryGetDouble("targetLength", out double targetLength))
            {
                var spring = new Spring(indexOne, indexTwo, targetLength, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, spring);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Asks the system for the goal's output and returns it under lineOut only when that output
        /// is a Line. Any goal id passes the lookup, not just springs; an output of another type,
        /// or null, fails the pattern test and yields no lineOut.
        /// </summary>
        public static void GetLengthGoalLine(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal))
            {
                var output = wrapper.PhysicalSystem.GetOutput(goal);
                if (output is Line line)
                {
                    args.Set("lineOut", line);
                }
            }
        }

        #endregion Length
        #region Angle

        /// <summary>
        /// Builds a SignedAngle goal from two lines, a reference plane and a target angle, with 1.0
        /// as the trailing argument. targetAngle is passed through unchanged, with no unit
        /// conversion here.
        /// </summary>
        public static void CreateAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo)
                && args.TryGetPlane("plane", out Plane plane)
                && args.TryGetDouble("targetAngle", out double targetAngle))
            {
                var goalId = Guid.NewGuid();
                var angle = new SignedAngle(lineOne, lineTwo, targetAngle, plane, 1.0);
                goalObjects.Add(goalId, angle);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Same goal type built from four particle indices p0..p3 instead of two lines; how the
        /// four indices form the two lines is left to the SignedAngle constructor.
        /// </summary>
        public static void CreateAngleGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int p0)
                && args.TryGetInt("p1", out int p1)
                && args.TryGetInt("p2", out int p2)
                && args.TryGetInt("p3", out int p3)
                && args.TryGetPlane("plane", out Plane plane)
                && args.TryGetDouble("targetAngle", out double targetAngle))
            {
                var goalId = Guid.NewGuid();
                var angle = new SignedAngle(p0, p1, p2, p3, targetAngle, plane, 1.0);
                goalObjects.Add(goalId, angle);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Rebuilds the goal's two lines from the system's current particle list through
        /// SignedAngle.GetLines. Unlike EqualLength.GetLinesOut below, no result of GetLines is
        /// tested, so lineOneOut and lineTwoOut are both set whenever the id and type checks pass.
        /// </summary>
        public static void GetAngleGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is SignedAngle signedAngle)
            {
                signedAngle.GetLines(wrapper.PhysicalSystem.Particles, out var lineOut, out var lineTwoOut);
                args.Set("lineOneOut", lineOut);
                args.Set("lineTwoOut", lineTwoOut);
            }
        }

        #endregion Angle
        #region Anchor

        /// <summary>
        /// Pins a point with a fixed 2.0 as the second argument, unlike the 1.0 used by the other
        /// goals built in this class.
        /// </summary>
        public static void CreateAnchorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetPoint("point", out Point3d point))
            {
                var anchor = new Anchor(point, 2.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, anchor);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index form: ties the anchor to an existing particle index and the target point, again
        /// with 2.0.
        /// </summary>
        public static void CreateAnchorGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("index", out int index)
                && args.TryGetPoint("point", out Point3d point))
            {
                var anchor = new Anchor(index, point, 2.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, anchor);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Reads the solved position of the anchor's first particle. The PIndex length test guards
        /// the [0] access, but the index itself is used on Particles without a range check, so the
        /// anchor must have been added to this same system.
        /// </summary>
        public static void AnchorGoalGetPoint(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && args.TryGetGuid("goalId", out Guid goalId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Anchor anchor
                && anchor.PIndex.Length > 0)
            {
                var pIndex0 = anchor.PIndex[0];
                args.Set("pointOut", wrapper.PhysicalSystem.Particles[pIndex0].Position);
            }
        }
        #endregion Anchor
        #region Locator

        /// <summary>
        /// Accepts an array of geometry but uses only its first element, and only if that element
        /// is a PolylineCurve. Extra elements are ignored, and an empty array or a first element of
        /// another curve type creates nothing.
        /// </summary>
        public static void CreatePolylineLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGeometry("polyline", out GeometryBase[] polyline)
                && polyline.Length > 0
                && polyline[0] is PolylineCurve polylineC)
            {
                var goalId = Guid.NewGuid();
                var locator = new Locator(polylineC);
                goalObjects.Add(goalId, locator);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Line-based Locator; the line is passed straight to the constructor with no weight
        /// argument.
        /// </summary>
        public static void CreateLineLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("line", out Line line))
            {
                var goalId = Guid.NewGuid();
                var locator = new Locator(line);
                goalObjects.Add(goalId, locator);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Arc-based Locator, built the same way from the arc.
        /// </summary>
        public static void CreateArcLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetArc("arc", out Arc arc))
            {
                var goalId = Guid.NewGuid();
                var locator = new Locator(arc);
                goalObjects.Add(goalId, locator);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Unlike the polyline version, this requires exactly one geometry item: an array of two
        /// meshes is refused even if the first is a Mesh.
        /// </summary>
        public static void CreateMeshLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGeometry("mesh", out GeometryBase[] mesh)
                && mesh.Length == 1
                && mesh[0] is Mesh meshObj)
            {
                var goalId = Guid.NewGuid();
                var locator = new Locator(meshObj);
                goalObjects.Add(goalId, locator);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Returns the locator's solved output as a new PolylineCurve under polylineCurveOut, but
        /// only when GetOutput yields a Polyline. Any other output type sets nothing, so the caller
        /// has to pick the getter whose type matches that output.
        /// </summary>
        public static void GetLocatorGoalPolyline(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Locator locator)
            {
                var output = wrapper.PhysicalSystem.GetOutput(locator);
                if (output is Polyline polyline)
                {
                    var polylineCurve = new PolylineCurve(polyline);
                    args.Set("polylineCurveOut", polylineCurve);
                }
            }
        }

        /// <summary>
        /// Same pattern as the polyline getter, returning a Line under lineOut.
        /// </summary>
        public static void GetLocatorGoalLine(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Locator locator)
            {
                var output = wrapper.PhysicalSystem.GetOutput(locator);
                if (output is Line line)
                {
                    args.Set("lineOut", line);
                }
            }
        }

        /// <summary>
        /// Same pattern for an Arc under arcOut; the type test matches an Arc boxed in the object
        /// that GetOutput returns.
        /// </summary>
        public static void GetLocatorGoalArc(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Locator locator)
            {
                var output = wrapper.PhysicalSystem.GetOutput(locator);
                if (output is Arc arc)
                {
                    args.Set("arcOut", arc);
                }
            }
        }

        /// <summary>
        /// Unlike the other locator getters, this one does not test that the goal is a Locator: any
        /// goal whose output is a GH_Mesh passes, and the Rhino Mesh unwrapped from GH_Mesh.Value
        /// is returned under meshOut.
        /// </summary>
        public static void GetLocatorGoalMesh(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && wrapper.PhysicalSystem.GetOutput(goal) is GH_Mesh ghMesh)
            {
                args.Set("meshOut", ghMesh.Value);
            }
        }

        /// <summary>
        /// Maps a point back to a particle index without consulting any system. It scans the goal's
        /// own PPos in order and returns the PIndex entry at the first position strictly closer
        /// than tolerance. Example: PPos = [(0,0,0), (1,0,0)], PIndex = [5, 9], point (1,0,0.001),
        /// tolerance 0.01; entry 0 is 1.0 away, entry 1 is 0.001 away, so 9 is returned. A
        /// tolerance of 0 never matches because the test is strict. If PPos and PIndex differ in
        /// length, nothing is set at all, which is not the same as returning -1.
        /// </summary>
        public static void GetLocatorGoalPIndexForPosition(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid goalId)
                && args.TryGetPoint("point", out Point3d point3d)
                && args.TryGetDouble("tolerance", out double tolerance)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Locator locator
                && locator.PPos.Length == locator.PIndex.Length)
            {
                // -1 is the not-found result, and it is still written to index, so callers must
                // check for it.
                int foundIndex = -1;
                for (int i = 0; i < locator.PPos.Length; i++)
                {
                    if (locator.PPos[i].DistanceTo(point3d) < tolerance)
                    {
                        foundIndex = locator.PIndex[i];
                        // First match wins: when several positions lie within tolerance, the lower
                        // array slot is used even if a later one is nearer.
                        break;
                    }
                }
                args.Set("index", foundIndex);
            }
        }
        #endregion Locator
        #region EqualLength
        /// <summary>
        /// EqualLength from two lines, with 1.0 as the trailing argument.
        /// </summary>
        public static void CreateEqualLengthGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo))
            {
                var equalLength = new EqualLength(lineOne, lineTwo, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, equalLength);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index form; p0..p3 are passed in order, and the constructor decides how they pair into
        /// two segments.
        /// </summary>
        public static void CreateEqualLengthGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int p0)
                && args.TryGetInt("p1", out int p1)
                && args.TryGetInt("p2", out int p2)
                && args.TryGetInt("p3", out int p3))
            {
                var goalId = Guid.NewGuid();
                var equalLength = new EqualLength(p0, p1, p2, p3, 1.0);
                goalObjects.Add(goalId, equalLength);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Here the rebuild is itself part of the condition: if GetLinesOut returns false, neither
        /// lineOneOut nor lineTwoOut is set.
        /// </summary>
        public static void GetEqualLengthGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is EqualLength equalLength
                && equalLength.GetLinesOut(wrapper.PhysicalSystem.Particles, out var lineOut, out var lineTwoOut))
            {
                args.Set("lineOneOut", lineOut);
                args.Set("lineTwoOut", lineTwoOut);
            }
        }
        #endregion EqualLength


        #region EqualAngle
        /// <summary>
        /// The four lines are split into two lists before EqualAngle is built: the first list holds
        /// lineOne and lineThree, the second holds lineTwo and lineFour. GetEqualAngleGoalLines
        /// reads the indices back in an interleaved order that depends on this grouping, so the two
        /// must be changed together.
        /// </summary>
        public static void CreateEqualAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo)
                && args.TryGetLine("lineThree", out Line lineThree)
                && args.TryGetLine("lineFour", out Line lineFour))
            {
                var lineSetOne = new List<Line>() { lineOne, lineThree };
                var lineSetTwo = new List<Line>() { lineTwo, lineFour };
                var equalAngle = new EqualAngle(lineSetOne, lineSetTwo, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, equalAngle);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Rebuilds the four lines from eight particle indices: lineOne uses PIndex[0] and [2],
        /// lineTwo [1] and [3], lineThree [4] and [6], lineFour [5] and [7]. No length test
        /// precedes these accesses, so PIndex must hold at least eight entries.
        /// </summary>
        public static void GetEqualAngleGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is EqualAngle equalAngle)
            {
                var particles = wrapper.PhysicalSystem.Particles;

                var lineOne = new Line(particles[equalAngle.PIndex[0]].Position, particles[equalAngle.PIndex[2]].Position);
                var lineTwo = new Line(particles[equalAngle.PIndex[1]].Position, particles[equalAngle.PIndex[3]].Position);
                var lineThree = new Line(particles[equalAngle.PIndex[4]].Position, particles[equalAngle.PIndex[6]].Position);
                var lineFour = new Line(particles[equalAngle.PIndex[5]].Position, particles[equalAngle.PIndex[7]].Position);

                args.Set("lineOne", lineOne);
                args.Set("lineTwo", lineTwo);
                args.Set("lineThree", lineThree);
                args.Set("lineFour", lineFour);
            }
        }

        #endregion EqualAngle
        #region TangentArc

        /// <summary>
        /// The arc is used only for the native ValidTangentArc check; only the four line endpoints
        /// go into the TangentArc goal. The lines and arc are local struct copies passed by ref,
        /// and the points are read from lineOne and lineTwo after the call, so whatever values the
        /// native call leaves in them are what the goal receives. A false result creates nothing.
        /// </summary>
        public static void CreateTangentArcGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo)
                && args.TryGetArc("arc", out Arc arc)
                && ConstraintsNativeMethods.UnsafeNativeMethods.ValidTangentArc(ref lineOne, ref lineTwo, ref arc))
            {
                var points = new Point3d[4] { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To };
                var tangentArc = new TangentArc(points, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, tangentArc);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index form skips the native validation entirely; the four indices go straight to
        /// TangentArc.
        /// </summary>
        public static void CreateTangentArcGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int p0)
                && args.TryGetInt("p1", out int p1)
                && args.TryGetInt("p2", out int p2)
                && args.TryGetInt("p3", out int p3))
            {
                var tangentArc = new TangentArc(p0, p1, p2, p3, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, tangentArc);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// The goal's output must be an Arc for anything to be returned, and any goal type passes
        /// as long as it is. The two lines are then rebuilt from PIndex pairs (0,1) and (2,3),
        /// matching the endpoint order used in CreateTangentArcGoal; no PIndex length check is
        /// made.
        /// </summary>
        public static void GetTangentArcGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && wrapper.PhysicalSystem.GetOutput(goal) is Arc arc)
            {
                var lineOne = new Line(wrapper.PhysicalSystem.Particles[goal.PIndex[0]].Position, wrapper.PhysicalSystem.Particles[goal.PIndex[1]].Position);
                var lineTwo = new Line(wrapper.PhysicalSystem.Particles[goal.PIndex[2]].Position, wrapper.PhysicalSystem.Particles[goal.PIndex[3]].Position);

                args.Set("lineOne", lineOne);
                args.Set("lineTwo", lineTwo);
                args.Set("arc", arc);
            }
        }

        #endregion TangentArc
        #region CoLinear

        /// <summary>
        /// Flattens the two lines into four points in the order From, To, From, To;
        /// GetCollinearGoalOutput reads them back as pairs (0,1) and (2,3).
        /// </summary>
        public static void CreateCollinearGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo))
            {
                var points = new List<Point3d>() { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To };
                var collinear = new CoLinear(points, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, collinear);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index form with the same order, so p0,p1 and p2,p3 come back as the two lines.
        /// </summary>
        public static void CreateCollinearGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int pIndex0)
                && args.TryGetInt("p1", out int pIndex1)
                && args.TryGetInt("p2", out int pIndex2)
                && args.TryGetInt("p3", out int pIndex3))
            {
                var pIndices = new List<int>() { pIndex0, pIndex1, pIndex2, pIndex3 };
                var collinear = new CoLinear(pIndices, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, collinear);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Unlike the LengthRatio, Parallel and TangentArc getters, this one requires exactly four
        /// indices before reading pairs (0,1) and (2,3), and sets nothing otherwise.
        /// </summary>
        public static void GetCollinearGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is CoLinear collinear
                && goal.PIndex.Length == 4)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var lineOne = new Line(particles[goal.PIndex[0]].Position, particles[goal.PIndex[1]].Position);
                var lineTwo = new Line(particles[goal.PIndex[2]].Position, particles[goal.PIndex[3]].Position);

                args.Set("lineOne", lineOne);
                args.Set("lineTwo", lineTwo);
            }
        }


        #endregion CoLinear
        #region LengthRatio

        /// <summary>
        /// LengthRatio from two lines and a ratio, with 1.0 as the trailing argument; which line's
        /// length is compared to which is set by the LengthRatio constructor.
        /// </summary>
        public static void CreateLengthRatioGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo)
                && args.TryGetDouble("ratio", out double ratio))
            {
                var lengthRatio = new LengthRatio(lineOne, lineTwo, ratio, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, lengthRatio);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Index form; the getter below pairs PIndex entries (0,1) and (2,3) back into two lines.
        /// </summary>
        public static void CreateLengthRatioGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int p0)
                && args.TryGetInt("p1", out int p1)
                && args.TryGetInt("p2", out int p2)
                && args.TryGetInt("p3", out int p3)
                && args.TryGetDouble("ratio", out double ratio))
            {
                var lengthRatio = new LengthRatio(p0, p1, p2, p3, ratio, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, lengthRatio);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// No PIndex length check, so the goal must carry at least four indices.
        /// </summary>
        public static void GetLengthRatioGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is LengthRatio lengthRatio)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var lineOne = new Line(particles[goal.PIndex[0]].Position, particles[goal.PIndex[1]].Position);
                var lineTwo = new Line(particles[goal.PIndex[2]].Position, particles[goal.PIndex[3]].Position);

                args.Set("lineOne", lineOne);
                args.Set("lineTwo", lineTwo);
            }
        }

        #endregion LengthRatio
        #region UnsignedAngle

        /// <summary>
        /// Angle2 from two lines and a target angle, with 1.0 last.
        /// </summary>
        public static void CreateUnsignedAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo)
                && args.TryGetDouble("angle", out double angle))
            {
                var unsignedAngle = new Angle2(lineOne, lineTwo, angle, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, unsignedAngle);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// The argument order differs from the line overload: 1.0 comes first, then angle, then the
        /// four indices. Swapping 1.0 and angle here would still compile and would silently change
        /// the goal.
        /// </summary>
        public static void CreateUnsignedAngleGoalPIndex(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetInt("p0", out int p0)
                && args.TryGetInt("p1", out int p1)
                && args.TryGetInt("p2", out int p2)
                && args.TryGetInt("p3", out int p3)
                && args.TryGetDouble("angle", out double angle))
            {
                var unsignedAngle = new Angle2(1.0, angle, p0, p1, p2, p3);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, unsignedAngle);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Lines come from Angle2.GetLines against the current particles; as with the SignedAngle
        /// getter no result is tested, and the output keys are lineOne and lineTwo rather than
        /// lineOneOut and lineTwoOut.
        /// </summary>
        public static void GetUnsignedAngleGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Angle2 unsignedAngle)
            {
                unsignedAngle.GetLines( wrapper.PhysicalSystem.Particles, out var lineOut, out var lineTwoOut);
                args.Set("lineOne", lineOut);
                args.Set("lineTwo", lineTwoOut);
            }
        }

        #endregion UnsignedAngle
        #region Parallel

        /// <summary>
        /// ParallelGoal from two lines, with 1.0 as the trailing argument.
        /// </summary>
        public static void CreateParallelGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne)
                && args.TryGetLine("lineTwo", out Line lineTwo))
            {
                var parallel = new ParallelGoal(lineOne, lineTwo, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, parallel);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Rebuilds the lines from PIndex pairs (0,1) and (2,3) with no length check, so four
        /// indices are required.
        /// </summary>
        public static void GetParallelGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is ParallelGoal parallel)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var lineOne = new Line(particles[parallel.PIndex[0]].Position, particles[parallel.PIndex[1]].Position);
                var lineTwo = new Line(particles[parallel.PIndex[2]].Position, particles[parallel.PIndex[3]].Position);

                args.Set("lineOne", lineOne);
                args.Set("lineTwo", lineTwo);
            }
        }
        #endregion Parallel
        #region OnLine

        /// <summary>
        /// lineOne supplies the two points given to OnLine and lineTwo is passed as its line
        /// argument; only lineOne's endpoints become goal points.
        /// </summary>
        public static void CreateOnLineGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo))
            {
                var onLine = new OnLine(new Point3d[] { lineOne.From, lineOne.To }, lineTwo, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, onLine);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Returns only the line through the first two indexed particles; lineTwo is not returned.
        /// PIndex must have at least two entries.
        /// </summary>
        public static void GetOnLineGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is OnLine onLine
                && onLine.PIndex.Length >= 2)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var outputLine = new Line(particles[onLine.PIndex[0]].Position, particles[onLine.PIndex[1]].Position);
                args.Set("line", outputLine);
            }
        }

        #endregion OnLine
        #region Direction

        /// <summary>
        /// Direction2 from a line and a direction vector, with 1.0 last.
        /// </summary>
        public static void CreateDirectionGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("line", out Line line) &&
                args.TryGetVector("direction", out Vector3d direction))
            {
                var directionGoal = new Direction2(line, direction, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, directionGoal);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// Same readback as the OnLine getter: a line from the first two particle indices, under
        /// the key line; the direction vector is not returned.
        /// </summary>
        public static void GetDirectionGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is Direction2 direction
                && direction.PIndex.Length >= 2)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var outputLine = new Line(particles[direction.PIndex[0]].Position, particles[direction.PIndex[1]].Position);
                args.Set("line", outputLine);
            }
        }

        #endregion Direction
        #region OnPlane
        /// <summary>
        /// Copies the point array into a new list for OnPlane; an empty array is not refused here.
        /// </summary>
        public static void CreateOnPlaneGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetPoints("points", out Point3d[] points)
                && args.TryGetPlane("plane", out Plane plane))
            {
                var onPlane = new OnPlane(new List<Point3d>(points), plane, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, onPlane);
                args.Set("goalId", goalId);
            }
        }
        #endregion OnPlane
        #region Coincident

        /// <summary>
        /// Coincident from two points, with 1.0 as the trailing argument.
        /// </summary>
        public static void CreateCoincidentGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetPoint("pointOne", out Point3d pointOne)
                && args.TryGetPoint("pointTwo", out Point3d pointTwo))
            {
                var coincident = new Coincident(pointOne, pointTwo, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, coincident);
                args.Set("goalId", goalId);
            }
        }
        #endregion Coincident
        #region LineAtParameter

        /// <summary>
        /// LineAtParameter from a point, a line and a parameter value, with 1.0 last; the parameter
        /// is passed through unchanged.
        /// </summary>
        public static void CreatePointOnLineGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetPoint("point", out Point3d point) &&
                args.TryGetLine("line", out Line line) &&
                args.TryGetDouble("parameter", out double parameter))
            {
                var lineAtParameter = new LineAtParameter(point, line, parameter, 1.0);
                var goalId = Guid.NewGuid();
                goalObjects.Add(goalId, lineAtParameter);
                args.Set("goalId", goalId);
            }
        }

        /// <summary>
        /// The returned line uses PIndex[1] and [2]; PIndex[0] is left out of the line, and no
        /// length check guards index 2.
        /// </summary>
        public static void GetPointOnLineGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId)
                && physicalSystems.TryGetValue(physicalSystemId, out var wrapper)
                && args.TryGetGuid("goalId", out Guid goalId)
                && goalObjects.TryGetValue(goalId, out var goal)
                && goal is LineAtParameter lineAtParameter)
            {
                var particles = wrapper.PhysicalSystem.Particles;
                var outputLine = new Line(particles[lineAtParameter.PIndex[1]].Position, particles[lineAtParameter.PIndex[2]].Position);
                args.Set("line", outputLine);
            }
        }

        #endregion LineAtParameter

        /// <summary>
        /// Registry of solver systems keyed by the ids handed out by CreatePhysicalSystem. Entries
        /// stay until ReleasePhysicalSystem removes them; being static, they otherwise persist as
        /// long as the class is loaded.
        /// </summary>
        private static Dictionary<Guid, PhysicalSystemWrapper> physicalSystems = new Dictionary<Guid, PhysicalSystemWrapper>();
        /// <summary>
        /// Registry of goals keyed by the ids handed out by the create handlers. Nothing here stops
        /// the same goal id from being added to several systems, and ReleaseGoal removes only the
        /// id from this dictionary.
        /// </summary>
        private static Dictionary<Guid, GoalObject> goalObjects = new Dictionary<Guid, GoalObject>();
    }
}
