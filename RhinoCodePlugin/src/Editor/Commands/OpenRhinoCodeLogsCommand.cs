/*
 * Opens the RhinoCode log window through LogWindow.Open, bound to Shift+L in its attribute. It
 * stays enabled in every editor state.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Forms;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.openRhinoCodeLogs", "Open RhinoCode Logger", "Open RhinoCode logger window", Eto.Forms.Keys.Shift | Eto.Forms.Keys.L)]
  class OpenRhinoCodeLogsCommand : BaseCommand
  {
    public OpenRhinoCodeLogsCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      LogWindow.Open();
    }

    public override void UpdateState(RCE rce)
    {
      Enabled = true;
    }
  }
}
