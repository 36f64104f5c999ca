/*
 * Creates a horizontal constraint on one picked line. The line's two endpoints must lie on a
 * default or named construction plane, which the user chooses when several match. That plane's
 * name and the line's identifier are stored, and AddConstraint adds the constraint to the chosen
 * sketch and solves it.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  public class HorizontalConstraintCmd : ConstraintsCreationCmd
  {
    public HorizontalConstraintCmd()
    {
      Instance = this;
    }

    public static HorizontalConstraintCmd Instance { get; private set; }

    public override string EnglishName { get { return "HorizontalConstraint"; } }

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

      var cst = new HorizontalConstraint();
      cst.NamedConstructionPlane = constructionPlane;
      cst.Identifier = Utils.ConstraintIdentifierFromObjRef(objRef);
      AddConstraint(cst);

      return Result.Success;
    }
  }
}
