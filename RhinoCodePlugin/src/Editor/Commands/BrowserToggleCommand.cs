/*
 * Registers the toggle-browsers command, but running it only passes the fixed label "Browsers
 * Panel Toggle:" to NotifyWIP and changes no panel state.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleBrowsers", "Toggle Browsers", "Toggle Browsers Side Panel", Keys.None, true, false)]
  class BrowserToggleCommand : WithEditorCommand
  {
    public BrowserToggleCommand() : base("BrowserToggle.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Browsers Panel Toggle:");
    }
  }
}
