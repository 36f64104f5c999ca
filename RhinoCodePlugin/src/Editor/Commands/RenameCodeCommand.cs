/*
 * The rename command for the active code takes its enabled state from WithCodeCommand. When run,
 * it only calls rce.NotifyWIP without a label.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.renameCode", "Rename", "Rename active code")]
  class RenameCodeCommand : WithCodeCommand
  {
    public RenameCodeCommand() : base("DefaultButton.png") { }
    public RenameCodeCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP();
    }
  }
}
