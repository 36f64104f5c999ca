/*
 * Message tray for warning diagnostics. It reports the Warnings tray type and the warning button
 * icon, and takes its list behaviour from BaseConsoleMessageTray.
 */
using Eto.Drawing;
using Ed.Eto.Drawing;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Controls;
using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  [Style("rhino.runtime.code.editor.panels.consoles.trays.warnings")]
  internal class WarningsTray : BaseConsoleMessageTray
  {
    public WarningsTray(RCECommands cmds) : base(cmds) { }

    public override ConsoleTray TrayType => ConsoleTray.Warnings;

    public override string TrayIconName => "WarningButton.png";
  }
}
