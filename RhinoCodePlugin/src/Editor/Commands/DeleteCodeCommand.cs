/*
 * Registered as the command that deletes the active code, but running it only calls NotifyWIP with
 * a null argument and deletes nothing.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.deleteCode", "Delete", "Delete active code", Keys.None, true, false)]
  class DeleteCodeCommand : WithCodeCommand
  {
    public DeleteCodeCommand() : base("DefaultButton.png") { }

    public DeleteCodeCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP(null);
    }
  }
}
