/*
 * Asks for two curve points through GetCurveParticlePoint, each returned as an object id and an
 * index into that curve's particle points. Both go into a coincident constraint, which
 * AddConstraint adds to the chosen sketch and solves.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  /// <summary>
  /// Makes two picked curve points coincident; each point is one of its curve's particle points.
  /// </summary>
  public class CoincidentConstraintCmd : ConstraintsCreationCmd
  {
    public CoincidentConstraintCmd()
    {
      Instance = this;
    }

    public static CoincidentConstraintCmd Instance { get; private set; }

    public override string EnglishName { get { return "CoincidentConstraint"; } }

    protected override Result Run(RhinoDoc doc, RunMode mode)
    {
      Point3d pt1;
      Guid objId1;
      int ptIdx1;
      if (!GetCurveParticlePoint("Select curve", out pt1, out objId1, out ptIdx1))
        return Result.Cancel;

      // Clears the selection left by the first pick before the second object prompt.
      doc.Objects.UnselectAll();
      Point3d pt2;
      Guid objId2;
      int ptIdx2;
      if (!GetCurveParticlePoint("Select curve", out pt2, out objId2, out ptIdx2))
        return Result.Cancel;

      var cst = new CoincidentConstraint();
      // Each index is carried in a MeshVertex component index and paired with its own curve's
      // object id.
      var compIndex1 = new ComponentIndex(ComponentIndexType.MeshVertex, ptIdx1);
      cst.IdentifierOne = new ConstraintObjectIdentifier(objId1, compIndex1);
      var compIndex2 = new ComponentIndex(ComponentIndexType.MeshVertex, ptIdx2);
      cst.IdentifierTwo = new ConstraintObjectIdentifier(objId2, compIndex2);
      AddConstraint(cst);

      return Result.Success;
    }
  }
}
