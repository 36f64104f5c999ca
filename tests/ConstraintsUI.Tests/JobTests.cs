/*
 * Drives the plug-in's commands through Sketches.Run with the words a user would type, then reads
 * Sketches.Sets back to see what each command stored. Each test makes its own lines, arc and
 * sketch through Sketches, and commands pick objects when an object's id is passed as a word.
 * Empty words act as Enter, ending a prompt or taking its default.
 */
using System;
using System.Linq;

using ConstraintsUI.ConstraintsSDK;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

using Xunit;

namespace ConstraintsUI.Tests
{
    /// <summary>
    /// One test per job of the constraints plug-in, run from the host's command line.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The typed word names the new sketch, and the picked object becomes that sketch's extra
        /// object; the add command then appends to the sketch its Sketch option names.
        /// </summary>
        [Fact]
        public void ConstraintSketch_MadeWithNameAndCurves_AddObjectsAddsMore()
        {
            var a = Sketches.Line(0, 1, 3, 1);
            var b = Sketches.Line(3, 1, 3, 4);
            var sketch = Sketches.NewSketch("Walls");
            Sketches.Run("-ConstraintSketch", "Roof", a, "");
            var roof = Sketches.Sets.Single(s => s.Name == "Roof");
            Assert.Equal(new[] { a }, roof.AdditionalObjects);

            // The Sketch option picks Roof, so b joins a there; Walls, though made first by
            // NewSketch, must stay empty.
            Sketches.Run("-ConstraintsSketchAddObjects", "Sketch=Roof", "", b, "");
            Assert.Equal(new[] { a, b }, Sketches.Sets.ConstraintsFromId(roof.Id).AdditionalObjects);
            Assert.Empty(sketch.AdditionalObjects);
        }

        /// <summary>
        /// Each row gives the command, the TypeName it must store, the typed words joined by '|'
        /// with {A} to {E} standing for object ids, and the number to read back, or null where the
        /// constraint keeps none. For example, the angle row types A's id, B's id and 60.
        /// </summary>
        [Theory]
        [InlineData("-LengthConstraint", "Length", "{A}|7", 7.0)]
        [InlineData("-AngleConstraint", "Angle", "{A}|{B}|60", 60.0)]
        [InlineData("-PerpendicularConstraint", "Perpendicular", "{A}|{B}", null)]
        [InlineData("-ParallelConstraint", "Parallel", "{A}|{C}", null)]
        [InlineData("-EqualLengthConstraint", "Equal Length", "{A}|{C}", null)]
        [InlineData("-LengthRatioConstraint", "Length Ratio", "{A}|{C}|2", 2.0)]
        [InlineData("-CollinearConstraint", "Collinear", "{A}|{C}", null)]
        [InlineData("-EqualAngleConstraint", "Equal Angle", "{A}|{B}|{C}|{B}", null)]
        [InlineData("-HorizontalConstraint", "Horizontal", "{B}", null)]
        [InlineData("-VerticalConstraint", "Vertical", "{A}", null)]
        [InlineData("-OnLineConstraint", "On Line", "{A}|0,2,5|5,2,5", null)]
        [InlineData("-AnchorConstraint", "Anchor", "{A}|3,1,5", null)]
        [InlineData("-CoincidentConstraint", "Coincident", "{A}|3,1,5|{C}|0,3,5", null)]
        [InlineData("-PointOnLineConstraint", "Point On Line", "{C}|{A}|3,1,5|0.25", 0.25)]
        [InlineData("-TangentArcConstraint", "Tangent Arc", "{E}|{A}|{D}", null)]
        public void ConstraintCommands_StoreTheirConstraintInThePickedSketch(string command, string typeName, string typed, double? value)
        {
            // E starts at the Deck point (3,1), where A's words end it, heading along X as A does,
            // and ends at (5,3), where D starts; the Tangent Arc row picks these three.
            var ids = new
            {
                A = Sketches.Line(0, 1, 3, 1),
                B = Sketches.Line(3, 1, 4, 4),
                C = Sketches.Line(0, 3, 2, 3.5),
                D = Sketches.Line(5, 3, 5, 6),
                E = Sketches.Doc.Objects.AddArc(new Arc(Sketches.Deck.PointAt(3, 1), Vector3d.XAxis, Sketches.Deck.PointAt(5, 3))),
            };
            var sketch = Sketches.NewSketch("Job");
            // The placeholders become the ids' string forms, so the command receives them as plain
            // words.
            var words = typed.Replace("{A}", ids.A.ToString()).Replace("{B}", ids.B.ToString()).Replace("{C}", ids.C.ToString())
                .Replace("{D}", ids.D.ToString()).Replace("{E}", ids.E.ToString()).Split('|');
            // An empty word goes first, answering the sketch prompt with Enter before the typed
            // words.
            Sketches.Run(command, new object[] { "" }.Concat(words).ToArray());

            // Exactly one constraint must land in the sketch made for this row.
            var constraint = Assert.Single(Sketches.Sets.ConstraintsFromId(sketch.Id));
            Assert.Equal(typeName, constraint.TypeName);
            // The point commands name no construction plane.
            Assert.Equal(typeName == "Coincident" || typeName == "Point On Line" ? "" : "Deck", ((SketchConstraint)constraint).NamedConstructionPlane);
            Assert.NotEmpty(constraint.AssociatedIdentifiers);
            // Every object the constraint refers to must be one of the five made for this row.
            Assert.All(constraint.AssociatedIdentifiers, i => Assert.Contains(i.ObjectId, new[] { ids.A, ids.B, ids.C, ids.D, ids.E }));
            if (value.HasValue)
            {
                // The angle is stored in radians, so it is turned into degrees to compare with the
                // typed 60; each comparison holds to six decimal places.
                var stored = constraint is LengthConstraint l ? l.TargetLength
                    : constraint is AngleConstraint a ? RhinoMath.ToDegrees(a.TargetAngle)
                    : constraint is LengthRatioConstraint r ? r.Ratio
                    : ((PointOnLineConstraint)constraint).LineParameter;
                Assert.Equal(value.Value, stored, 6);
            }
        }

        /// <summary>
        /// Yes shows the panel, No hides it and Toggle flips it, here from hidden to shown; the
        /// last run answers Toggle twice and expects the panel hidden.
        /// </summary>
        [Fact]
        public void ConstraintsCommand_ShowPanelYesNoToggle()
        {
            Sketches.Run("-Constraints", "ShowPanel", "Yes", "");
            Assert.True(Panels.IsPanelVisible(typeof(ConstraintsPanel), false));
            Sketches.Run("-Constraints", "ShowPanel=No", "");
            Assert.False(Panels.IsPanelVisible(typeof(ConstraintsPanel), false));
            Sketches.Run("-Constraints", "ShowPanel=Toggle", "");
            Assert.True(Panels.IsPanelVisible(typeof(ConstraintsPanel), false));
            Sketches.Run("-Constraints", "ShowPanel=Toggle", "ShowPanel=Toggle", "");
            Assert.False(Panels.IsPanelVisible(typeof(ConstraintsPanel), false));
        }

        /// <summary>
        /// Four failing runs: a line rising from z 1 to z 4, which lies in no plane parallel to XY;
        /// an Enter in place of a pick; a parallel pair with that line; and the same line picked
        /// twice. None may leave a constraint.
        /// </summary>
        [Fact]
        public void ConstraintCommands_LineOffEveryNamedPlaneOrCancelledPickOrSameLineTwice_StoreNothing()
        {
            var sloped = Sketches.Doc.Objects.AddLine(new Point3d(1, 1, 1), new Point3d(2, 3, 4));
            var a = Sketches.Line(0, 1, 3, 1);
            var sketch = Sketches.NewSketch("Errors");
            Sketches.Run("-LengthConstraint", "", sloped, "5");
            Sketches.Run("-LengthConstraint", "", "");
            Sketches.Run("-ParallelConstraint", "", a, sloped);
            Sketches.Run("-ParallelConstraint", "", a, a);
            Assert.Empty(Sketches.Sets.ConstraintsFromId(sketch.Id));
        }
    }
}
