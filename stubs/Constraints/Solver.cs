// Stand-in for the host's native constraints library: solving a document's constraints. As the
// native side does, it builds one physical system through the solver callbacks that the plug-in
// registered by name, solves it and writes the solved lines and arcs back into the document.
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;

namespace ConstraintsStandIn
{
    public static partial class Library
    {
        const int MaxSolves = 100;

        /// <summary>
        /// Runs the named callback with the named values; returns what it set.
        /// </summary>
        static NamedParametersEventArgs Call(string name, params (string Name, object Value)[] values)
        {
            var args = new NamedParametersEventArgs();
            foreach (var (key, value) in values)
            {
                args.Set(key, value);
            }
            HostUtils.ExecuteNamedCallback("Kangaroo." + name, args);
            return args;
        }

        static Guid Goal(string name, params (string, object)[] values) => Call(name, values).TryGetGuid("goalId", out var id) ? id : Guid.Empty;

        /// <summary>
        /// Solves the constraints of every sketch of the document: each constrained line or arc
        /// keeps its ends on the particles it shares with the curves it meets and stays on the
        /// construction plane of its constraints (those that name one). False when the system did not settle with every constraint
        /// met, or there is nothing to solve. A constraint whose curve is gone is left out.
        /// </summary>
        static bool SolverSolveConstraints(uint docSerialNumber)
        {
            var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
            if (doc == null || !s_docs.TryGetValue(docSerialNumber, out var docSets))
            {
                return false;
            }

            var curves = new Dictionary<Guid, Curve>();
            var planes = new Dictionary<Guid, Plane>();
            var constraints = new List<(ConstraintData Constraint, Plane Plane)>();
            foreach (var c in docSets.Sets.SelectMany(s => s.Items))
            {
                var ids = c.Slots.Select(s => s.Id).Where(id => id != Guid.Empty).ToList();
                var found = ids.Select(id => doc.Objects.Find(id)?.Geometry).ToList();
                if (ids.Count == 0 || !found.All(g => g is LineCurve || g is ArcCurve))
                {
                    continue;
                }
                var onPlane = TryGetNamedPlane(docSerialNumber, c.CPlaneName, out var plane);
                for (var i = 0; i < ids.Count; i++)
                {
                    curves[ids[i]] = (Curve)found[i];
                    if (onPlane)
                    {
                        planes[ids[i]] = plane;
                    }
                }
                constraints.Add((c, plane));
            }
            if (constraints.Count == 0)
            {
                return false;
            }

            var system = Call("CreatePhysicalSystem", ("particleTolerance", doc.ModelAbsoluteTolerance)).TryGetGuid("physicalSystemId", out var systemId) ? systemId : Guid.Empty;
            var goals = new List<Guid>();
            void Add(Guid goal)
            {
                if (goal != Guid.Empty)
                {
                    goals.Add(goal);
                    Call("AddGoalToPhysicalSystem", ("physicalSystemId", system), ("goalId", goal));
                }
            }

            var locators = new Dictionary<Guid, Guid>();
            foreach (var curve in curves)
            {
                var locator = curve.Value is ArcCurve arc ? Goal("CreateArcLocatorGoal", ("arc", arc.Arc)) : Goal("CreateLineLocatorGoal", ("line", LineOf(curve.Value)));
                locators.Add(curve.Key, locator);
                Add(locator);
                if (planes.TryGetValue(curve.Key, out var plane))
                {
                    var points = curve.Value is ArcCurve a ? new[] { a.Arc.StartPoint, a.Arc.MidPoint, a.Arc.EndPoint } : new[] { curve.Value.PointAtStart, curve.Value.PointAtEnd };
                    Add(Goal("CreateOnPlaneGoal", ("points", points), ("plane", plane)));
                }
            }
            var tangentArcs = new Dictionary<Guid, Guid>();
            foreach (var (c, plane) in constraints)
            {
                var goal = ConstraintGoal(c, plane, curves, doc.ModelAbsoluteTolerance);
                Add(goal);
                if (c.TypeName == "Tangent Arc" && goal != Guid.Empty)
                {
                    tangentArcs[c.Slots[2].Id] = goal;
                }
            }

            // Each solve stops after a few steps; the goals' own test of being met is coarser than
            // where the system settles, so it is solved again up to MaxSolves times.
            for (var i = 0; i < MaxSolves && Call("SolvePhysicalSystem", ("physicalSystemId", system)).TryGetBool("success", out var ran) && ran; i++)
            {
            }
            var solved = Call("PhysicalSystemIsSolved", ("physicalSystemId", system)).TryGetBool("solved", out var s) && s;

            foreach (var locator in locators)
            {
                var output = Call(curves[locator.Key] is ArcCurve ? "GetLocatorGoalArc" : "GetLocatorGoalLine", ("physicalSystemId", system), ("goalId", locator.Value));
                if (output.TryGetArc("arcOut", out var arc))
                {
                    doc.Objects.Replace(locator.Key, arc);
                }
                else if (output.TryGetLine("lineOut", out var line))
                {
                    doc.Objects.Replace(locator.Key, line);
                }
            }

            // A tangent arc is the one its goal gives: tangent to its first line where they meet.
            foreach (var tangentArc in tangentArcs)
            {
                if (Call("GetTangentArcGoalOutput", ("physicalSystemId", system), ("goalId", tangentArc.Value)).TryGetArc("arc", out var arc))
                {
                    doc.Objects.Replace(tangentArc.Key, arc);
                }
            }

            goals.ForEach(g => Call("ReleaseGoal", ("goalId", g)));
            Call("ReleasePhysicalSystem", ("physicalSystemId", system));
            return solved;
        }

        static Line LineOf(Curve curve) => new Line(curve.PointAtStart, curve.PointAtEnd);

        /// <summary>
        /// The solver goal of one constraint, made from the curves' geometry now.
        /// </summary>
        static Guid ConstraintGoal(ConstraintData c, Plane plane, Dictionary<Guid, Curve> curves, double tolerance)
        {
            Line L(int slot) => LineOf(curves[c.Slots[slot].Id]);
            Point3d P(int slot)
            {
                var points = new List<Point3d>();
                AddParticlePoints(curves[c.Slots[slot].Id], points, tolerance);
                return points[Math.Max(0, Math.Min(points.Count - 1, c.Slots[slot].Index.Index))];
            }

            switch (c.TypeName)
            {
                case "Length":
                    return Goal("CreateLengthGoal", ("line", L(0)), ("targetLength", c.Value));
                case "Angle":
                    return Goal("CreateAngleGoal", ("lineOne", L(0)), ("lineTwo", L(1)), ("plane", plane), ("targetAngle", c.Value));
                case "Perpendicular":
                    return Goal("CreateUnsignedAngleGoal", ("lineOne", L(0)), ("lineTwo", L(1)), ("angle", Math.PI / 2));
                case "Parallel":
                    return Goal("CreateParallelGoal", ("lineOne", L(0)), ("lineTwo", L(1)));
                case "Equal Length":
                    return Goal("CreateEqualLengthGoal", ("lineOne", L(0)), ("lineTwo", L(1)));
                case "Equal Angle":
                    return Goal("CreateEqualAngleGoal", ("lineOne", L(0)), ("lineTwo", L(1)), ("lineThree", L(2)), ("lineFour", L(3)));
                case "Collinear":
                    return Goal("CreateCollinearGoal", ("lineOne", L(0)), ("lineTwo", L(1)));
                case "Length Ratio":
                    return Goal("CreateLengthRatioGoal", ("lineOne", L(0)), ("lineTwo", L(1)), ("ratio", c.Value));
                case "Horizontal":
                    return Goal("CreateDirectionGoal", ("line", L(0)), ("direction", plane.XAxis));
                case "Vertical":
                    return Goal("CreateDirectionGoal", ("line", L(0)), ("direction", plane.YAxis));
                case "On Line":
                    return Goal("CreateOnLineGoal", ("lineOne", L(0)), ("lineTwo", c.Line));
                case "Anchor":
                    return Goal("CreateAnchorGoal", ("point", P(0)));
                case "Coincident":
                    return Goal("CreateCoincidentGoal", ("pointOne", P(0)), ("pointTwo", P(1)));
                case "Point On Line":
                    return Goal("CreatePointOnLineGoal", ("point", P(0)), ("line", L(1)), ("parameter", c.Value));
                case "Tangent Arc":
                    var arc = ((ArcCurve)curves[c.Slots[2].Id]).Arc;
                    return Goal("CreateTangentArcGoal", ("lineOne", L(0)), ("lineTwo", L(1)), ("arc", arc));
            }
            return Guid.Empty;
        }
    }
}
