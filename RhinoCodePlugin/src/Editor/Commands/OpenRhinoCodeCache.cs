/*
 * Opens the system file browser at the RhinoCode staging directory. The command has no
 * precondition and is enabled in every state.
 */
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.openRhinoCodeCache", "Open RhinoCode Cache", "Open RhinoCode cache/staging directory")]
  class OpenRhinoCodeCache : BaseCommand
  {
    public OpenRhinoCodeCache() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      RCE.OpenFileBrowser(RhinoCode.StagingDirectory);
    }

    public override void UpdateState(RCE rce)
    {
      Enabled = true;
    }
  }
}
