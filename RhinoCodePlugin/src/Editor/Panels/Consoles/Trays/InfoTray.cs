/*
 * Message tray for informational diagnostics. It reports the Information tray type and the info
 * button icon, with list behaviour inherited.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  [Style("rhino.runtime.code.editor.panels.consoles.trays.infos")]
  internal class InfoTray : BaseConsoleMessageTray
  {
    public InfoTray(RCECommands cmds) : base(cmds) { }

    public override ConsoleTray TrayType => ConsoleTray.Information;

    public override string TrayIconName => "InfoButton.png";
  }
}
