/*
 * This command is enabled in every editor state. Running it only calls rce.NotifyWIP without a
 * label.
 */
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.resetCPythonRuntime", "Reset CPython Runtime", "Reset current cpython runtime")]
  class ResetCPythonRuntime : BaseCommand
  {
    public ResetCPythonRuntime() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP();
    }

    public override void UpdateState(RCE rce)
    {
      Enabled = true;
    }
  }
}
