/*
 * Debug command bound to Shift+R. UpdateState always sets Enabled to false, and ExecuteWith only
 * passes a "Debug:" label to rce.NotifyWIP.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.debugCode", "Debug", "Debug Active Code", Eto.Forms.Keys.Shift | Eto.Forms.Keys.R)]
  class RunDebugCodeCommand : BaseCommand
  {
    public RunDebugCodeCommand() : base("PlayDebugButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Debug:");
    }

    public override void UpdateState(RCE rce)
    {
      Enabled = false;
    }
  }
}
