/*
 * Creates an angle constraint between two lines. GetAngle picks both lines, checks that they
 * differ and share a construction plane, and returns an arc between them. The arc's current angle
 * becomes the default target, which the user may change. The target is stored in radians with the
 * plane name and both line identifiers, then added to the chosen sketch and solved.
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
  // Angle constraint
  // 
  // ************************************************************

  public class AngleConstraintCmd : ConstraintsCreationCmd
  {
    static AngleConstraintCmd _instance;
    public AngleConstraintCmd() { _instance = this; }

    public static AngleConstraintCmd Instance
    {
      get { return _instance; }
    }

    public override string EnglishName { get { return "AngleConstraint"; } }

    protected override Rhino.Commands.Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objOne;
      Rhino.DocObjects.ObjRef objTwo;
      string cplaneName;
      Arc arc;
      if (!GetAngle(out objOne, out objTwo, out cplaneName, out arc))
        return Result.Cancel;

      // The default shown at the prompt is the angle the lines form now.
      double degrees = arc.AngleDegrees;
      if (RhinoGet.GetNumber("Enter target angle in degrees", false, ref degrees) != Result.Success)
        return Result.Cancel;

      var cst = new AngleConstraint();
      cst.NamedConstructionPlane = cplaneName;
      cst.IdentifierOne = Utils.ConstraintIdentifierFromObjRef(objOne);
      cst.IdentifierTwo = Utils.ConstraintIdentifierFromObjRef(objTwo);
      // For example, an entry of 90 is stored as about 1.5708 radians.
      cst.TargetAngle = RhinoMath.ToRadians(degrees);
      AddConstraint(cst);
      return Result.Success;
    }
  }
}
