/*
 * Creates a collinear constraint between two picked lines. GetTwoLines in the base class picks the
 * lines, rejects the same line picked twice, and finds a default or named construction plane that
 * holds all four endpoints. The constraint keeps that plane's name and the identifiers of both
 * lines. AddConstraint adds it to the sketch chosen at command start and solves it.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  // ************************************************************
  // 
  // Collinear constraint
  // 
  // ************************************************************

  public class CollinearConstraintCmd : ConstraintsCreationCmd
  {
    static CollinearConstraintCmd _instance;
    public CollinearConstraintCmd() { _instance = this; }

    public static CollinearConstraintCmd Instance
    {
      get { return _instance; }
    }

    public override string EnglishName { get { return "CollinearConstraint"; } }

    protected override Rhino.Commands.Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objRefOne;
      Rhino.DocObjects.ObjRef objRefTwo;
      Line linearOne;
      Line linearTwo;
      string constructionPlane;
      Plane plane;

      // GetTwoLines rejects the same line picked twice and requires both lines to share one
      // cplane.
      if (!GetTwoLines(out objRefOne, out linearOne, out objRefTwo, out linearTwo, out constructionPlane, out plane))
        return Result.Cancel;

      // The construction plane is stored by name only.
      var collinear = new CollinearConstraint();
      collinear.NamedConstructionPlane = constructionPlane;
      collinear.IdentifierOne = Utils.ConstraintIdentifierFromObjRef(objRefOne);
      collinear.IdentifierTwo = Utils.ConstraintIdentifierFromObjRef(objRefTwo);
      AddConstraint(collinear);
      return Result.Success;
    }
  }
}
