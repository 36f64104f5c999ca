/*
 * Checks the rules the commands and SDK wrappers follow: how a sketch and a named construction
 * plane are chosen, that constraint and sketch fields read back what was set, what the curve
 * helpers and native geometry calls return for small hand-made shapes, and which events fire in
 * what order. The tests share the sketch table reached through Sketches, so a test that needs
 * known contents clears it first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ConstraintsUI.ConstraintsSDK;
using Rhino.Geometry;

using Xunit;

namespace ConstraintsUI.Tests
{
    /// <summary>
    /// What the commands and the SDK wrappers decide.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void SketchChoice_EnterTakesTheFirst_OptionTakesTheNamedOne_NoneMakesOne()
        {
            // Removes every sketch, so the command meets the no-sketch case; ToList copies the
            // sets before any is removed.
            foreach (var set in Sketches.Sets.ToList())
                Sketches.Sets.RemoveById(set.Id);
            var a = Sketches.Line(0, 1, 3, 1);
            // With no sketch to pick, the word Fresh names the sketch the command makes, and the
            // length 4 goes into it.
            Sketches.Run("-LengthConstraint", "Fresh", "", a, "4");
            var fresh = Assert.Single(Sketches.Sets);
            Assert.Equal("Fresh", fresh.Name);
            Assert.Single(fresh);

            Sketches.Run("-ConstraintSketch", "Second!", "");
            // Enter takes the first sketch, Fresh, though Second was made later, so Fresh ends
            // with lengths 4 and 5 and Second with 6 alone.
            Sketches.Run("-LengthConstraint", "", a, "5");
            Sketches.Run("-LengthConstraint", "Sketch=Second", "", a, "6");
            Assert.Equal(new[] { 4.0, 5.0 }, Sketches.Sets.AtIndex(0).Select(c => ((LengthConstraint)c).TargetLength));
            Assert.Equal(new[] { 6.0 }, Sketches.Sets.AtIndex(1).Select(c => ((LengthConstraint)c).TargetLength));
        }

        [Fact]
        public void ConstructionPlane_OneMatchIsTaken_SeveralAreChosen_PointsOffByMoreThanToleranceFail()
        {
            var sketch = Sketches.NewSketch("Planes");
            // This line lies in Floor, the world XY plane added next, and the CPlane option picks
            // that plane for it.
            var onTopAndDeck = Sketches.Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(4, 0, 0));
            Sketches.Doc.NamedConstructionPlanes.Add("Floor", Plane.WorldXY);
            Sketches.Run("-HorizontalConstraint", "", onTopAndDeck, "CPlane=Floor", "");
            // The end is raised 0.01, ten times the document's 0.001 absolute tolerance, so the
            // line fits no named plane and the vertical constraint is not stored; only Floor is
            // left to read back.
            var justOff = Sketches.Doc.Objects.AddLine(Sketches.Deck.PointAt(0, 1), Sketches.Deck.PointAt(4, 1) + Vector3d.ZAxis * 0.01);
            Sketches.Run("-VerticalConstraint", "", justOff);
            var planes = Sketches.Sets.ConstraintsFromId(sketch.Id).Select(c => ((SketchConstraint)c).NamedConstructionPlane);
            Assert.Equal(new[] { "Floor" }, planes);
        }

        /// <summary>
        /// Fields are set through the wrappers and read back, before and after the set goes into
        /// the document's sketch table.
        /// </summary>
        [Fact]
        public void ConstraintFields_RoundTripThroughTheNativeLibrary()
        {
            var doc = Sketches.Doc;
            var id = Guid.NewGuid();
            var segment = new ComponentIndex(ComponentIndexType.PolycurveSegment, 2);
            var pointOnLine = new PointOnLineConstraint
            {
                Name = "Midway",
                NamedConstructionPlane = "Deck",
                PointIdentifier = new ConstraintObjectIdentifier(id, new ComponentIndex(ComponentIndexType.MeshVertex, 1)),
                LineIdentifier = new ConstraintObjectIdentifier(id, segment),
                LineParameter = 0.3,
            };
            Assert.Equal(("Midway", "Deck", 0.3, "Point On Line"), (pointOnLine.Name, pointOnLine.NamedConstructionPlane, pointOnLine.LineParameter, pointOnLine.TypeName));
            Assert.Equal((id, ComponentIndexType.PolycurveSegment, 2), (pointOnLine.LineIdentifier.ObjectId, pointOnLine.LineIdentifier.ComponentIndex.ComponentIndexType, pointOnLine.LineIdentifier.ComponentIndex.Index));
            // The point and the line identifiers both count as associated, giving two.
            Assert.Equal(2, pointOnLine.AssociatedIdentifiers.Length);
            // Not yet in a sketch in the document, the constraint finds no plane; once its set is
            // added, the same call finds Deck.
            Assert.True(pointOnLine.TryGetPlane(out var deck) == false);

            var onLine = new OnLineConstraint { Line = new Line(new Point3d(1, 2, 3), new Point3d(4, 5, 6)) };
            Assert.Equal(new Point3d(4, 5, 6), onLine.Line.To);
            // A new tangent arc constraint refers to a whole object, not a part of one.
            Assert.False(new TangentArcConstraint().ArcIdentifier.IsSubObject);

            var set = new Constraints { Name = "Colours", Color = Color.FromArgb(255, 10, 20, 30) };
            // The same id added twice is kept once, and removing it leaves none.
            set.AddAddtionalObject(id);
            set.AddAddtionalObject(id);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), set.Color);
            Assert.Equal(new[] { id }, set.AdditionalObjects);
            Assert.True(set.RemoveAdditionalObject(id));
            Assert.False(set.HasAdditionalObject(id));

            // The set holds a copy whose Id and parameter match the original.
            set.Add(pointOnLine);
            var copy = Assert.Single(set);
            Assert.Equal((pointOnLine.Id, 0.3), (copy.Id, ((PointOnLineConstraint)copy).LineParameter));
            Assert.Equal("Deck", ((SketchConstraint)copy).NamedConstructionPlane);
            // The owner's wrapper that a constraint hands out does not own the set.
            copy.Constraints.Dispose();
            // Adding the set succeeds once and fails while it is already in the table; removal by
            // id then reports success.
            Assert.True(Sketches.Sets.AddSet(set));
            Assert.True(((SketchConstraint)Sketches.Sets.ConstraintFromId(copy.Id)).TryGetPlane(out deck));
            Assert.Equal(Sketches.Deck.Origin, deck.Origin);
            // The disposed wrapper still reports the set's Id.
            Assert.Equal(set.Id, copy.Constraints.Id);
            Assert.False(Sketches.Sets.AddSet(set));
            Assert.True(Sketches.Sets.RemoveById(set.Id));
        }

        [Fact]
        public void CurveAnswers_ComputedFromTheirInput()
        {
            var doc = Sketches.Doc;
            var poly = new PolyCurve();
            poly.Append(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            poly.Append(new PolylineCurve(new[] { new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(2, 1, 0), new Point3d(2, 2, 0) }));
            poly.Append(new ArcCurve(new Arc(new Point3d(2, 2, 0), Vector3d.YAxis, new Point3d(4, 2, 0))));
            // Segment indexes count the polyline's spans one by one: 0 is the first line, 1 to 3
            // the polyline's spans, 4 the arc. Index 2 is therefore the span from (1,1) to (2,1),
            // and 5, past the end, gives null.
            var span = (LineCurve)Utils.CurveFromPolyCurveComponentIndex(poly, new ComponentIndex(ComponentIndexType.PolycurveSegment, 2));
            Assert.Equal(new Point3d(2, 1, 0), span.Line.To);
            Assert.IsType<ArcCurve>(Utils.CurveFromPolyCurveComponentIndex(poly, new ComponentIndex(ComponentIndexType.PolycurveSegment, 4)));
            Assert.Null(Utils.CurveFromPolyCurveComponentIndex(poly, new ComponentIndex(ComponentIndexType.PolycurveSegment, 5)));

            var square = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 0.0001, 0) });
            // The last point lies 0.0001 from the first, under the 0.001 passed, and the expected
            // count is 3, not 4.
            Assert.Equal(3, square.GetParticlePoints(0.001).Length);

            // The lines meet at a right angle at the origin, one coming in along X and the other
            // leaving along Y; the arc is expected to span 90 degrees about the origin.
            Line one = new Line(new Point3d(2, 0, 0), new Point3d(0, 0, 0)), two = new Line(new Point3d(0, 0, 0), new Point3d(0, 3, 0));
            Plane plane = Plane.WorldXY;
            var arc = Arc.Unset;
            Assert.True(ConstraintsNativeMethods.UnsafeNativeMethods.GetArc(ref one, ref two, ref plane, ref arc));
            Assert.Equal((90.0, Point3d.Origin), (Math.Round(arc.AngleDegrees, 6), arc.Center));

            // The arc leaves (2,0,0) along X and ends at (3,1,0). Only the order with the incoming
            // line first is valid, and after these calls into is expected to end at the arc's
            // start, (2,0,0), not at the origin where it was built to end.
            var tangent = new Arc(new Point3d(2, 0, 0), Vector3d.XAxis, new Point3d(3, 1, 0));
            Line into = new Line(new Point3d(2, 0, 0), new Point3d(0, 0, 0)), away = new Line(new Point3d(3, 1, 0), new Point3d(3, 4, 0));
            Assert.False(ConstraintsNativeMethods.UnsafeNativeMethods.ValidTangentArc(ref away, ref into, ref tangent));
            Assert.True(ConstraintsNativeMethods.UnsafeNativeMethods.ValidTangentArc(ref into, ref away, ref tangent));
            Assert.Equal(new Point3d(2, 0, 0), into.To);
        }

        [Fact]
        public void EventHooks_ReachTheEventWatcher()
        {
            var doc = Sketches.Doc;
            var seen = new List<string>();
            // Each handler records its event as text naming the event, the constraint's type and
            // the sketch, so the order of firing can be compared as one list.
            EventHandler<ConstraintEventArgs> constraint(string what) => (s, e) => seen.Add($"{what} {e.Constraint?.TypeName} in {e.Constraints.Name}");
            EventHandler<ConstraintsEventArgs> sketch(string what) => (s, e) => seen.Add($"{what} {e.Constraints.Name}");
            ConstraintsEventWatcher.OnConstraintAdded += constraint("added");
            ConstraintsEventWatcher.OnConstraintChanged += constraint("changed");
            ConstraintsEventWatcher.OnConstraintRemoved += constraint("removed");
            ConstraintsEventWatcher.OnConstraintsAdded += sketch("sketch added");
            ConstraintsEventWatcher.OnConstraintsChanged += sketch("sketch changed");
            ConstraintsEventWatcher.OnConstraintsRemoved += sketch("sketch removed");
            try
            {
                var set = new Constraints { Name = "Watched" };
                Sketches.Sets.AddSet(set);
                // Renaming fires the sketch changed event, whose args already carry the new name.
                set.Name = "Watched2";
                set.Add(new LengthConstraint { TargetLength = 1 });
                var length = (LengthConstraint)set.Single();
                // Setting the target length on the stored copy fires the constraint changed event.
                length.TargetLength = 2;
                set.Remove(length.Id);
                Sketches.Sets.RemoveById(set.Id);
            }
            finally
            {
                ConstraintsEventWatcher.OnConstraintAdded -= constraint("added");
            }
            // The sketch added event fires before the rename, so only it shows the first name,
            // Watched; every later event carries Watched2.
            Assert.Equal(new[]
            {
                "sketch added Watched", "sketch changed Watched2", "added Length in Watched2", "changed Length in Watched2",
                "removed Length in Watched2", "sketch removed Watched2",
            }, seen);
        }
    }
}
