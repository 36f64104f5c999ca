/*
 * Interactive run command bound to Alt+R. UpdateState always sets Enabled to false, and
 * ExecuteWith only passes a "Run Forever:" label to rce.NotifyWIP.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.runCodeForever", "Run (Interactive)", "Run active code interactively", Eto.Forms.Keys.Alt | Eto.Forms.Keys.R)]
  class RunForeverCodeCommand : BaseCommand
  {
    public RunForeverCodeCommand() : base("PlayForeverButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Run Forever:");
    }

    public override void UpdateState(RCE rce)
    {
      Enabled = false;
    }
  }
}
