/*
 * Each test draws lines on the Deck plane (z = 5), then replaces every constraint set with one new
 * named sketch, so only that test's constraints are solved. It types a constraint command with its
 * picks and values through Sketches.Run, answering the first prompt with an empty line. It then
 * reads the curves back from the shared document to check the solved geometry. Constraints typed
 * later join those already in the sketch, so later checks also confirm that earlier results still
 * hold. One test drives the Kangaroo wrapper directly, with no document.
 */
using System;
using System.Linq;

using ConstraintsUI.ConstraintsSDK;
using Rhino.Geometry;

using Xunit;

namespace ConstraintsUI.Tests
{
    /// <summary>
    /// Each family of constraints, added from the command line and solved by the native library
    /// through the plug-in's solver callbacks; the document's curves are read back.
    /// </summary>
    public class SolveTests
    {
        /// <summary>
        /// Absolute bound, in model units, for the position and dot-product checks; it is also the
        /// tolerance given to the physical system wrapper.
        /// </summary>
        const double Tolerance = 0.001;

        /// <summary>
        /// Largest distance of either endpoint from Deck. It is 0 for a line drawn with
        /// Deck.PointAt, and 0.2 if one end drifts to z = 5.2.
        /// </summary>
        static double OffDeck(Line line) => Math.Max(Math.Abs(Sketches.Deck.DistanceTo(line.From)), Math.Abs(Sketches.Deck.DistanceTo(line.To)));

        /// <summary>
        /// The unsigned angle between directions, from 0 to 180 degrees, so the 120 check holds
        /// whichever way the solver turns the lines.
        /// </summary>
        static double Degrees(Line a, Line b) => Rhino.RhinoMath.ToDegrees(Vector3d.VectorAngle(a.Direction, b.Direction));

        [Fact]
        public void LengthAndRatio_SetTheLengthsOnThePlane()
        {
            // a runs from (0,1) to (3,1) on Deck, so it is 3 long; c runs from (0,4) to (1,5), so
            // it is about 1.414 long.
            var a = Sketches.Line(0, 1, 3, 1);
            var c = Sketches.Line(0, 4, 1, 5);
            Sketches.NewSketch("Lengths");
            // a must grow from 3 to 10 and stay on the plane.
            Sketches.Run("-LengthConstraint", "", a, "10");
            Assert.Equal(10, Sketches.LineOf(a).Length, 3);
            Assert.True(OffDeck(Sketches.LineOf(a)) < Tolerance);

            // The ratio is c over a: with a held at 10 by the earlier length constraint, c must
            // become 5. The looser 2-place precision allows for solving both together.
            Sketches.Run("-LengthRatioConstraint", "", a, c, "0.5");
            Assert.Equal(10, Sketches.LineOf(a).Length, 2);
            Assert.Equal(0.5, Sketches.LineOf(c).Length / Sketches.LineOf(a).Length, 2);
        }

        [Fact]
        public void AngleParallelPerpendicular_TurnTheLinesAndKeepTheirCorner()
        {
            // b starts where a ends, at (3,1), so the two lines share a corner that the angle
            // check must keep. c and d have slopes 0.25 and 0.5, so they start out not parallel.
            var a = Sketches.Line(0, 1, 3, 1);
            var b = Sketches.Line(3, 1, 4, 4);
            var c = Sketches.Line(0, 6, 2, 6.5);
            var d = Sketches.Line(0, 8, 3, 9.5);
            Sketches.NewSketch("Angles");
            Sketches.Run("-AngleConstraint", "", a, b, "120");
            Assert.Equal(120, Degrees(Sketches.LineOf(a), Sketches.LineOf(b)), 1);
            Assert.True(Sketches.LineOf(a).To.DistanceTo(Sketches.LineOf(b).From) < Tolerance);

            Sketches.Run("-ParallelConstraint", "", c, d);
            // IsParallelTo returns 1 or -1 for same or opposite direction, within 0.001 radians,
            // and 0 otherwise, so either orientation passes.
            Assert.True(Sketches.LineOf(c).Direction.IsParallelTo(Sketches.LineOf(d).Direction, 0.001) != 0);

            Sketches.Run("-PerpendicularConstraint", "", c, a);
            Assert.Equal(90, Degrees(Sketches.LineOf(c), Sketches.LineOf(a)), 1);
            // c was turned again by the perpendicular constraint, so this check shows the parallel
            // constraint with d still holds.
            Assert.True(Sketches.LineOf(c).Direction.IsParallelTo(Sketches.LineOf(d).Direction, 0.001) != 0);
        }

        [Fact]
        public void HorizontalAndVertical_FollowTheConstructionPlanesAxes()
        {
            // sloped rises 2 over 3 and steep rises 4 over 1, so both must turn.
            var sloped = Sketches.Line(0, 1, 3, 3);
            var steep = Sketches.Line(6, 0, 7, 4);
            Sketches.NewSketch("Directions");
            Sketches.Run("-HorizontalConstraint", "", sloped);
            Sketches.Run("-VerticalConstraint", "", steep);
            var horizontal = Sketches.LineOf(sloped).Direction;
            var vertical = Sketches.LineOf(steep).Direction;
            // Directions are not unitized, so these dot products bound absolute components:
            // horizontal means no part along Deck's Y or Z, and vertical means no part along X or
            // Z.
            Assert.True(Math.Abs(horizontal * Sketches.Deck.YAxis) < Tolerance && Math.Abs(horizontal * Sketches.Deck.ZAxis) < Tolerance);
            Assert.True(Math.Abs(vertical * Sketches.Deck.XAxis) < Tolerance && Math.Abs(vertical * Sketches.Deck.ZAxis) < Tolerance);
        }

        [Fact]
        public void CoincidentPointOnLineAndOnLine_MoveThePointsOntoTheirTargets()
        {
            var a = Sketches.Line(0, 1, 3, 1);
            var c = Sketches.Line(0, 3, 2, 3.5);
            var d = Sketches.Line(5, 3, 6, 5);
            Sketches.NewSketch("Points");
            // Points are typed in world coordinates; with Deck at origin (0,0,5) and world axes,
            // "3,1,5" is Deck (3,1), the end of a, and "0,3,5" is the start of c.
            Sketches.Run("-CoincidentConstraint", "", a, "3,1,5", c, "0,3,5");
            Assert.True(Sketches.LineOf(a).To.DistanceTo(Sketches.LineOf(c).From) < Tolerance);

            // Puts d's start, at Deck (5,3), at parameter 0.5 of a, its midpoint.
            Sketches.Run("-PointOnLineConstraint", "", a, d, "5,3,5", "0.5");
            var line = Sketches.LineOf(a);
            Assert.True(line.PointAt(0.5).DistanceTo(Sketches.LineOf(d).From) < Tolerance);

            // The two typed points span the line y = 8 on Deck; the check allows From.Y just above
            // and To.Y just below 8 within tolerance.
            Sketches.Run("-OnLineConstraint", "", c, "0,8,5", "10,8,5");
            Assert.True(Sketches.LineOf(c).From.Y > 8 - Tolerance && Sketches.LineOf(c).To.Y < 8 + Tolerance);
        }

        [Fact]
        public void TangentArc_LinesMeetTheArcAlongItsTangents()
        {
            // A quarter arc from Deck (3,1), leaving along +X, to Deck (5,3): the center is at
            // (3,3) and the radius is 2.
            var arcId = Sketches.Doc.Objects.AddArc(new Arc(Sketches.Deck.PointAt(3, 1), Vector3d.XAxis, Sketches.Deck.PointAt(5, 3)));
            // one ends at the arc's start and two starts at its end. two is already vertical,
            // matching the end tangent; one, at slope 1/3, is not tangent.
            var one = Sketches.Line(0, 0, 3, 1);
            var two = Sketches.Line(5, 3, 5, 6);
            Sketches.NewSketch("Tangent");
            Sketches.Run("-TangentArcConstraint", "", arcId, one, two);
            var arc = ((ArcCurve)Sketches.Doc.Objects.Find(arcId).Geometry).Arc;
            Line a = Sketches.LineOf(one), b = Sketches.LineOf(two);
            Assert.True(a.To.DistanceTo(arc.StartPoint) < Tolerance && b.From.DistanceTo(arc.EndPoint) < Tolerance);
            // Line directions point From to To, so one must head into the arc start along its
            // tangent and two must leave the arc end along it, within 0.01 radians.
            Assert.True(Vector3d.VectorAngle(a.Direction, arc.TangentAt(arc.AngleDomain.T0)) < 0.01);
            Assert.True(Vector3d.VectorAngle(b.Direction, arc.TangentAt(arc.AngleDomain.T1)) < 0.01);
        }

        [Fact]
        public void Anchor_HoldsItsPointWhileTheLineGrows()
        {
            var a = Sketches.Line(0, 1, 3, 1);
            Sketches.NewSketch("Anchored");
            // Anchors a's end at Deck (3,1), so the length 6 that follows can only move the other
            // end.
            Sketches.Run("-AnchorConstraint", "", a, "3,1,5");
            Sketches.Run("-LengthConstraint", "", a, "6");
            var line = Sketches.LineOf(a);
            Assert.Equal(6, line.Length, 3);
            Assert.True(line.To.DistanceTo(Sketches.Deck.PointAt(3, 1)) < Tolerance);
        }

        [Fact]
        public void UniqueGoal_OnAnExistingParticle_ItsOwnParticlesAreAnchoredAlike()
        {
            // The wrapper is built alone, with no document or sketch.
            var wrapper = new KangarooWrapper.PhysicalSystemWrapper(Tolerance);
            wrapper.PhysicalSystem.AddParticle(Point3d.Origin, 1.0);
            // The spring runs from the origin to (2,0,0) with rest length 4 and strength 1. The
            // asserts read indices 1 and 2, so its ends are new particles beside particle 0, even
            // though one end lies on it.
            wrapper.AddGoalUnique(new KangarooSolver.Goals.Spring(Point3d.Origin, new Point3d(2, 0, 0), 4, 1));
            Assert.True(wrapper.Solve());
            var particles = wrapper.PhysicalSystem.Particles;
            Assert.Equal(4, particles[1].Position.DistanceTo(particles[2].Position), 3);
            // The spring stretches evenly from 2 to 4, ends at x = -1 and x = 3, so the midpoint
            // stays at (0 + 2) / 2 = 1.
            Assert.Equal(1, (particles[1].Position.X + particles[2].Position.X) / 2, 6);
        }

        [Fact]
        public void Solve_UnsatisfiableSystemIsNotSolved_DeletedCurvesConstraintIsLeftOut()
        {
            var a = Sketches.Line(0, 1, 3, 1);
            var sketch = Sketches.NewSketch("Conflict");
            Sketches.Run("-LengthConstraint", "", a, "5");
            // Two lengths on one line cannot both hold, so Solve must report false.
            Sketches.Run("-LengthConstraint", "", a, "10");
            Assert.False(sketch.Solve());

            var b = Sketches.Line(0, 4, 2, 4);
            // NewSketch removes the Conflict set first, so its constraints on a do not reach this
            // sketch.
            sketch = Sketches.NewSketch("Deleted");
            Sketches.Run("-LengthConstraint", "", a, "4");
            Sketches.Run("-LengthConstraint", "", b, "7");
            Sketches.Doc.Objects.Delete(a, true);
            Assert.True(sketch.Solve());
            Assert.Equal(7, Sketches.LineOf(b).Length, 3);
            // The constraint on the deleted curve stays in the set, so it still counts 2, while
            // the solve skips it and still sets b to 7.
            Assert.Equal(2, sketch.Count());
        }
    }
}
