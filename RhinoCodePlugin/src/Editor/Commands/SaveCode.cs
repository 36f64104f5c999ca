/*
 * Saves editor codes to files. SaveCommand holds the shared SaveCode routine, and three commands
 * build on it. Save handles the active code, Save As always prompts for a path, and Save All
 * handles every open code that is not Stored. Store failures are logged to the RhinoCode logger
 * and shown as an error notice rather than thrown. Each UpdateState enables its button only in
 * EditingCode, adding conditions on the active code or on the number of open codes.
 */
using System;
using Eto.Forms;
using RhinoCodePlugin.Dialogs;
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlugin.Editor.Commands
{
  abstract class SaveCommand : BaseCommand
  {
    public SaveCommand() : base() { }
    public SaveCommand(string iconResource) : base(iconResource) { }

    /// <summary>
    /// Code without a stored file (or any code when askPath is set) asks for a file path; unsaved
    /// code writes to its existing storage; stored code only gets a notice.
    /// </summary>
    protected static void SaveCode(RCE rce, Code code, bool askPath = false)
    {
      // For example, Save As on a Stored code still opens the dialog because askPath is true,
      // while plain Save on the same code ends in the "already saved" notice.
      if (askPath || code.StoredStatus <= Code.StorageStatus.Unstored)
      {
        // The dialog is seeded with the code's title. Cancelling it leaves the code as it was and
        // shows no notice.
        var dlg = new SaveCodeDialog(code.Title);
        var result = dlg.ShowDialog(rce, code.Language);
        if (DialogResult.Ok == result)
        {
          try { code.Store(new FileStorage(dlg.FileName)); }
          catch (Exception e)
          {
            RhinoCode.Logger.Error("Error saving code | " + e.Message);
            rce.NotifyError("Error saving code");
          }
        }
      }
      else if (Code.StorageStatus.Unsaved == code.StoredStatus)
      {
        // Reached only when askPath is false and the status is above Unstored, so Store is called
        // without new storage and no dialog appears.
        try { code.Store(); }
        catch (Exception e)
        {
          RhinoCode.Logger.Error("Error saving code | " + e.Message);
          rce.NotifyError("Error saving code");
        }
      }
      else rce.NotifyOk("Code is already saved");
    }
  }

  [CommandInfo("rhinocode.editor.saveCode", "Save", "Save Active Code", Eto.Forms.Keys.S)]
  class SaveCodeCommand : SaveCommand
  {
    public SaveCodeCommand() : base("SaveButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null)
        SaveCode(rce, code);
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          Enabled = false;
          break;
        case RCEState.State.Idling:
          Enabled = false;
          break;
        case RCEState.State.EditingCode:
          // Enabled for any status other than Stored. That includes Unstored, which SaveCode turns
          // into a path prompt.
          if (state.ActiveCode is not null && state.ActiveCode.StoredStatus != Code.StorageStatus.Stored)
            Enabled = true;
          else Enabled = false;
          break;
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }

  [CommandInfo("rhinocode.editor.saveCodeAs", "Save As", "Save Active Code As", Eto.Forms.Keys.Shift | Eto.Forms.Keys.S)]
  class SaveCodeAsCommand : SaveCommand
  {
    public SaveCodeAsCommand() : base("SaveButton.png") { }

    /// <summary>
    /// Always asks for a file path, whatever the stored status of the code.
    /// </summary>
    public override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null)
        SaveCode(rce, code, true);
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;

      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          Enabled = false;
          break;
        case RCEState.State.Idling:
          Enabled = false;
          break;
        case RCEState.State.EditingCode:
          // Enabled in EditingCode even without an active code; ExecuteWith then finds null and
          // does nothing.
          Enabled = true;
          break;
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }

  [CommandInfo("rhinocode.editor.saveAllCodes", "Save All", "Save All Open Codes", Eto.Forms.Keys.Alt | Eto.Forms.Keys.S)]
  class SaveAllCodesCommand : SaveCommand
  {
    public SaveAllCodesCommand() : base("SaveAllButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      // Each code that is not Stored goes through SaveCode, so each unstored code opens its own
      // file dialog in turn.
      foreach (var code in rce.ActiveState.Codes)
        if (code.StoredStatus != Code.StorageStatus.Stored)
          SaveCode(rce, code);
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          Enabled = false;
          break;
        case RCEState.State.Idling:
          Enabled = false;
          break;
        case RCEState.State.EditingCode:
        {
          var count = state.Codes.Count;
          // A single open code leaves Save All disabled. With zero codes neither branch runs, so
          // Enabled keeps its previous value.
          if (1 == count)
            Enabled = false;
          else if (count > 1)
            Enabled = true;
          break;
        }
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }
}
