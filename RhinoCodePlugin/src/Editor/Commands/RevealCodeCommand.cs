/*
 * Shows the active code's stored location in the system file browser. Code with Unstored status
 * has no storage to reveal, so execution skips it and UpdateState disables the button for it.
 * Every other case is left to WithCodeCommand.
 */
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.revealCode", "Reveal in File Explorer", "Reveal active code in file explorer")]
  class RevealCodeCommand : WithCodeCommand
  {
    public RevealCodeCommand() : base("DefaultButton.png") { }
    public RevealCodeCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null && code.StoredStatus > Code.StorageStatus.Unstored)
        RCE.OpenFileBrowser(code.Storage.Uri);
    }

    public override void UpdateState(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null && code.StoredStatus == Code.StorageStatus.Unstored)
      {
        Enabled = false;
        return;
      }

      base.UpdateState(rce);
    }
  }
}
