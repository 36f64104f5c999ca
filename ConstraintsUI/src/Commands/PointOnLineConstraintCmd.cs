/*
 * Ties a particle point of one curve to a picked line. The line comes from GetLine, and the point
 * from GetCurveParticlePoint as an object id plus particle index. A number from 0.0 to 1.0 gives
 * the line parameter. All three go into the constraint added to the chosen sketch; no construction
 * plane is looked up.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  public class PointOnLineConstraintCmd : ConstraintsCreationCmd
  {
    public PointOnLineConstraintCmd()
    {
      Instance = this;
    }

    public static PointOnLineConstraintCmd Instance { get; private set; }

    public override string EnglishName { get { return "PointOnLineConstraint"; } }

    protected override Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef lineRef;
      Line line;
      if (!GetLine("Select line", out lineRef, out line))
        return Result.Cancel;

      // Clears the line's selection before the curve prompt.
      doc.Objects.UnselectAll();
      Point3d pt;
      Guid objId;
      int ptIdx;
      if (!GetCurveParticlePoint("Select curve", out pt, out objId, out ptIdx))
        return Result.Cancel;

      double lineParam = 0.5;
      // The prompt starts at 0.5 and limits the entry to the range 0.0 through 1.0.
      if (RhinoGet.GetNumber("Enter line parameter [0.0, 1.0]", false, ref lineParam, 0.0, 1.0) != Result.Success)
        return Result.Cancel;

      var cst = new PointOnLineConstraint();
      cst.LineIdentifier = Utils.ConstraintIdentifierFromObjRef(lineRef);
      var compIndex = new ComponentIndex(ComponentIndexType.MeshVertex, ptIdx);
      cst.PointIdentifier = new ConstraintObjectIdentifier(objId, compIndex);
      cst.LineParameter = lineParam;
      AddConstraint(cst);

      return Result.Success;
    }
  }
}
