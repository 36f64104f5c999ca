/*
 * Puts the storage URI of the active code on the clipboard. A code whose stored status is None is
 * skipped, and so is the case with no active code; in both the clipboard is left unchanged.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.copyCodePath", "Copy Path", "Copy path of active code to clipboard", Keys.None, true, false)]
  class CopyCodePathCommand : WithCodeCommand
  {
    public CopyCodePathCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      var activeCode = rce.ActiveState.ActiveCode;
      if (activeCode is not null && activeCode.StoredStatus != Code.StorageStatus.None)
        Clipboard.Instance.Text = activeCode.Storage.Uri;
    }
  }
}
