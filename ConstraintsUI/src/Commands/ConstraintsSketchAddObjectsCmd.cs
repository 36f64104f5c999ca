/*
 * Adds selected curves to the sketch chosen when the command starts. The base class picks the set;
 * this Run looks it up by ConstraintSetId, records an undo step and adds each selected object's id
 * as an additional object. No constraint is created or solved.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  public class ConstraintsSketchAddObjectsCmd : ConstraintsCreationCmd
  {
    public ConstraintsSketchAddObjectsCmd()
    {
      Instance = this;
    }

    public static ConstraintsSketchAddObjectsCmd Instance { get; private set; }

    public override string EnglishName { get { return "ConstraintsSketchAddObjects"; } }

    protected override Result Run(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef[] objrefs;
      if (RhinoGet.GetMultipleObjects("Select objects to add to sketch", true, Rhino.DocObjects.ObjectType.Curve, out objrefs) != Result.Success)
        return Result.Cancel;
      if (objrefs != null)
      {
        DocumentConstraints sets = new DocumentConstraints(doc);

        var cset = sets.ConstraintsFromId(ConstraintSetId);

        sets.AddUndo();

        foreach (var objref in objrefs)
          cset.AddAddtionalObject(objref.ObjectId);
      }

      return Result.Success;
    }
  }
}
