/*
 * Creates a constraint that makes two angles equal, each angle defined by a pair of lines.
 * GetAngle runs twice; each time it checks that its lines differ, finds a shared construction
 * plane and builds the angle's arc. Both angles' planes must have the same name. The four line
 * identifiers are stored as two pairs with the shared plane name, then added to the chosen sketch
 * and solved.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  // ************************************************************
  // 
  // Equal Angle constraint
  // 
  // ************************************************************

  public class EqualAngleConstraintCmd : ConstraintsCreationCmd
  {
    static EqualAngleConstraintCmd _instance;
    public EqualAngleConstraintCmd() { _instance = this; }

    public static EqualAngleConstraintCmd Instance
    {
      get { return _instance; }
    }

    public override string EnglishName { get { return "EqualAngleConstraint"; } }

    protected override Rhino.Commands.Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objOne;
      Rhino.DocObjects.ObjRef objTwo;
      string cplaneNameOne;
      Arc arcOne;
      if (!GetAngle(out objOne, out objTwo, out cplaneNameOne, out arcOne))
        return Result.Cancel;

      // Clears the selection left by the first pair before the second pair is picked.
      doc.Objects.UnselectAll();
      Rhino.DocObjects.ObjRef objThree;
      Rhino.DocObjects.ObjRef objFour;
      string cplaneNameTwo;
      Arc arcTwo;
      if (!GetAngle(out objThree, out objFour, out cplaneNameTwo, out arcTwo))
        return Result.Cancel;

      // Plane names are compared as strings; angles on differently named planes cancel the
      // command.
      if (cplaneNameOne!=cplaneNameTwo)
      {
        RhinoApp.WriteLine("Angles must lie on same CPlane");
        return Result.Cancel;
      }

      var cst = new EqualAngleConstraint();
      cst.NamedConstructionPlane = cplaneNameOne;
      cst.AngleOneIdentifierOne = Utils.ConstraintIdentifierFromObjRef(objOne);
      cst.AngleOneIdentifierTwo = Utils.ConstraintIdentifierFromObjRef(objTwo);

      cst.AngleTwoIdentifierOne = Utils.ConstraintIdentifierFromObjRef(objThree);
      cst.AngleTwoIdentifierTwo = Utils.ConstraintIdentifierFromObjRef(objFour);
      AddConstraint(cst);

      return Result.Success;
    }
  }
}
