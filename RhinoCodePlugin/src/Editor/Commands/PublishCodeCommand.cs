/*
 * The publish command is bound to the P key through its attribute and takes its enabled state from
 * WithCodeCommand. When run, it only sends a label to rce.NotifyWIP.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.publishCode", "Publish", "Publish Active Code", Eto.Forms.Keys.P)]
  class PublishCodeCommand : WithCodeCommand
  {
    public PublishCodeCommand() : base("PublishButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Publish as Rhino command or plugin:");
    }
  }
}
