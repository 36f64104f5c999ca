/*
 * Closes the editor window through rce.Close. UpdateState is empty, so this class never changes
 * Enabled itself.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.closeEditor", "Close Rhino Code Editor", "Close Rhino Code Editor")]
  class QuitCommand : BaseCommand
  {
    public QuitCommand() : base("DefaultButton.png") { }
    public QuitCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Close();
    }

    public override void UpdateState(RCE rce) { }
  }
}
