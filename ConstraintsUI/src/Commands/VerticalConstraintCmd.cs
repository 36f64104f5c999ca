/*
 * Creates a vertical constraint on one picked line. Both endpoints of the line must lie within
 * model tolerance on a default or named construction plane, picked from a list when several
 * qualify. The constraint stores the plane's name and the line's identifier, then AddConstraint
 * adds it to the sketch chosen at command start and solves.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  public class VerticalConstraintCmd : ConstraintsCreationCmd
  {
    public VerticalConstraintCmd()
    {
      Instance = this;
    }

    public static VerticalConstraintCmd Instance { get; private set; }

    public override string EnglishName { get { return "VerticalConstraint"; } }

    protected override Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objRef;
      Line line;
      if (!GetLine("Select line", out objRef, out line))
        return Result.Cancel;

      string constructionPlane;
      Rhino.Geometry.Plane plane;
      if (!FindNamedConstructionPlane(new Point3d[] { line.From, line.To }, out constructionPlane, out plane))
      {
        Rhino.RhinoApp.WriteLine("Line must lie on a Named CPlane");
        return Result.Cancel;
      }

      var cst = new VerticalConstraint();
      cst.NamedConstructionPlane = constructionPlane;
      cst.Identifier = Utils.ConstraintIdentifierFromObjRef(objRef);
      AddConstraint(cst);
      
      return Result.Success;
    }
  }
}
