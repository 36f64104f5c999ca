/*
 * Kangaroo goal that keeps pulling one particle back to where it was created, while its weight
 * halves on every Calculate call so the pull fades.
 */
using System.Collections.Generic;
using KangarooSolver;
using Rhino.Geometry;

namespace ConstraintsUI.KangarooWrapper;

class DecayingAnchor : GoalObject
{
  Point3d startPoint = Point3d.Origin;

  public DecayingAnchor(Point3d point)
  {
    startPoint = point;
    PPos = new[]{ point };
    Move = new[] { Vector3d.Zero };
    Weighting = new[] { 1.0 };
  }

  public override void Calculate(List<Particle> p)
  {
    Point3d position = p[PIndex[0]].Position;
    Move[0] = startPoint - position;
    // The weight runs 1, 0.5, 0.25 and so on.
    Weighting[0] = Weighting[0] / 2.0;
  }
}
