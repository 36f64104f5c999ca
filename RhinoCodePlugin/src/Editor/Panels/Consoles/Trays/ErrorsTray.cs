/*
 * Message tray for error diagnostics. It reports the Errors tray type and the error button icon,
 * and takes its list, selection and styling behaviour from BaseConsoleMessageTray.
 */
using Eto.Drawing;
using Ed.Eto.Drawing;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Controls;
using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  [Style("rhino.runtime.code.editor.panels.consoles.trays.errors")]
  internal class ErrorsTray : BaseConsoleMessageTray
  {
    public ErrorsTray(RCECommands cmds) : base(cmds) { }

    public override ConsoleTray TrayType => ConsoleTray.Errors;

    public override string TrayIconName => "ErrorButton.png";
  }
}
