/*
 * Creates a new named constraints sketch from user input. When scripted, the name comes from a
 * command-line prompt; otherwise it comes from a modal dialog. The user then selects curves, and
 * their ids are added to the new set. The set is stored in the document after an undo record is
 * taken. ConstraintsCreationCmd also runs this command by script when the document has no sketch
 * yet.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.Input;
using Rhino.Input.Custom;

using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
  public class ConstraintSketchCmd : Command
  {
    public ConstraintSketchCmd()
    {
      Instance = this;
    }

    public static ConstraintSketchCmd Instance { get; private set; }

    public override string EnglishName
    {
      get { return "ConstraintSketch"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string name = "";
      // A scripted run reads the name as a string prompt that refuses an empty answer.
      if (mode == RunMode.Scripted)
      {
        GetString gs = new GetString();
        gs.AcceptNothing(false);
        gs.SetCommandPrompt("Sketch name");
        if (gs.Get() != GetResult.String)
          return Result.Cancel;
        name = gs.StringResult();
      }
      else
      {
        var dlog = new StringBoxDialog("Constraints Sketch Name", "Enter constraints sketch name", false);
        if (!dlog.ShowModal(RhinoEtoApp.MainWindow))
          return Result.Cancel;
        name = dlog.Value;
      }

      Rhino.DocObjects.ObjRef[] objrefs;
      if (RhinoGet.GetMultipleObjects("Select objects to add to sketch", true, Rhino.DocObjects.ObjectType.Curve, out objrefs) != Result.Success )
        return Result.Cancel;
      var cset = new Constraints();
      cset.Name = name;
      // With no object references, the sketch is still created, just without additional objects.
      if (objrefs != null)
      {
        foreach (var objref in objrefs)
          cset.AddAddtionalObject(objref.ObjectId);
      }

      DocumentConstraints sets = new DocumentConstraints(doc);
      // The undo record is taken before the set is added, so the addition can be undone.
      sets.AddUndo();
      sets.AddSet(cset);
      return Result.Success;
    }
  }
}
