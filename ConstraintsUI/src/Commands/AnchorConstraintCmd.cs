/*
 * Creates an anchor constraint on one particle point of a picked curve. The user picks a curve,
 * then one of the points that Utils.GetParticlePoints returns for it at the model tolerance. Those
 * points must all lie on a default or named construction plane, which the base class finds. The
 * constraint stores that plane's name with the curve's id and the point's index. AddConstraint
 * then adds it to the sketch chosen at command start and solves.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  // ************************************************************
  // 
  // Anchor constraint
  // 
  // ************************************************************

  public class AnchorConstraintCmd : ConstraintsCreationCmd
  {
    static AnchorConstraintCmd _instance;
    public AnchorConstraintCmd() { _instance = this; }

    public static AnchorConstraintCmd Instance
    {
      get { return _instance; }
    }

    public override string EnglishName { get { return "AnchorConstraint"; } }

    protected override Rhino.Commands.Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objref;
      if (RhinoGet.GetOneObject("Select curve", false, Rhino.DocObjects.ObjectType.Curve, out objref)!=Result.Success)
        return Result.Cancel;
      var curve = objref.Curve();
      if (curve == null)
        return Result.Cancel;
      // The index chosen below is a position in this array, not a curve parameter.
      var points = Utils.GetParticlePoints(curve, doc.ModelAbsoluteTolerance);
      var getPtSet = new GetPointFromSet(points);
      getPtSet.SetCommandPrompt("Choose anchor point");
      int index;
      if (!getPtSet.TryGetIndex(out index))
        return Result.Cancel;

      string constructionPlane;
      Rhino.Geometry.Plane plane;
      // Every particle point of the curve is tested against the plane, not only the chosen one.
      if (!FindNamedConstructionPlane(points, out constructionPlane, out plane))
      {
        Rhino.RhinoApp.WriteLine("Anchor point and curve must lie on a Named CPlane");
        return Result.Cancel;
      }

      var anchor = new AnchorConstraint();
      anchor.NamedConstructionPlane = constructionPlane;
      // The particle index is carried in a MeshVertex component index.
      var compIndex = new ComponentIndex(ComponentIndexType.MeshVertex, index);
      anchor.Identifier = new ConstraintObjectIdentifier(objref.ObjectId, compIndex);
      AddConstraint(anchor);

      return Result.Success;
		}
	}
}
