/*
 * Shows a message box with the plugin version as major.minor.build. UpdateState is overridden to
 * do nothing, so this command adds no state update of its own.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.about", "About Rhino Code Editor", "Show about window for Rhino Code Editor", Keys.None, true, false)]
  class AboutCommand : BaseCommand
  {
    public AboutCommand() : base("DefaultButton.png")
    { }

    public AboutCommand(string iconResource) : base(iconResource)
    { }

    public override void ExecuteWith(RCE rce)
    {
      var version = RhinoCodeCmdPlugIn.PluginVersion;
      rce.ShowOk($"Rhino Code Editor v{version.Major}.{version.Minor}.{version.Build}");
    }

    public override void UpdateState(RCE rce) { }
  }
}
