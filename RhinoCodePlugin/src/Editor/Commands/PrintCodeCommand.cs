/*
 * The print command takes its enabled state from WithCodeCommand. When run, it only passes a
 * "Print Code:" label to rce.NotifyWIP.
 */
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.printCode", "Print", "Print Active Code")]
  class PrintCodeCommand : WithCodeCommand
  {
    public PrintCodeCommand() : base("DefaultButton.png") { }
    public PrintCodeCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Print Code:");
    }
  }
}
