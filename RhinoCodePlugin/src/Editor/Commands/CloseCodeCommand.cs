/*
 * Closes an open code, either the one whose id is given in CloseCodeArgs or the active one, and
 * closes the editor window itself when no code is active. Execute(args) runs the plain Execute
 * inside an ArgsProvider scope built from this command and args, and that call ends in
 * ExecuteWith. Code that is not stored is removed only after the user confirms.
 */
using System;
using Eto.Forms;

using Rhino.Runtime.Code;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.closeCode", "Close", "Close Active Code", Keys.W, true, false)]
  class CloseCodeCommand : WithInitCommand, ICommandWithArgs<CloseCodeCommand.CloseCodeArgs>
  {
    public struct CloseCodeArgs
    {
      public Guid TargetCodeId { get; }

      public CloseCodeArgs(Guid id)
      {  
        TargetCodeId = id;
      }
    }

    public CloseCodeCommand() : base("CloseButton.png") { }

    public CloseCodeArgs? Arguments { get; set; }

    public override void ExecuteWith(RCE rce)
    {
      if (Arguments is not null)
      {
        var args = Arguments.Value;
        // If the id matches no open code, nothing happens; the window is not closed on this path.
        var codeToClose = rce.ActiveState.Codes.Find(c => c.Id == args.TargetCodeId);
        if (codeToClose is not null)
        {
          CloseCode(rce, codeToClose);
          return;
        }
      }
      else
      {
        var codeToClose = rce.ActiveState.ActiveCode;

        if (codeToClose is not null)
        {
          CloseCode(rce, codeToClose);

          return;
        }

        // Reached only with no arguments and no active code, so the close shortcut on an empty
        // editor closes the window.
        rce.Close();
      }
    }

    /// <inheritdoc />
    public void Execute(CloseCodeArgs args)
    {
      using (new ArgsProvider<CloseCodeArgs>(this, args))
      {
        Execute();
      }
    }

    static void CloseCode(RCE rce, Code code)
    {
      // Code whose text is not stored (new, file missing or edited) asks for confirmation first,
      // and stays open if the user declines.
      if (code.StoredStatus != Code.StorageStatus.Stored)
      {
        if(rce.PromptQuestion($"The code is not saved. Are you sure you want to close?"))
          rce.ActiveState.RemoveCode(code);

        return;
      }

      rce.ActiveState.RemoveCode(code);
    }
  }
}
