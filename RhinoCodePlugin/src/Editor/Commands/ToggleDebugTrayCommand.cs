/*
 * Tray command that expands the consoles panel and activates the debug console tray, shown with
 * the info button icon.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleDebugTray", "Open Debug Console", "Open debug console", Keys.F8, true, false)]
  class ToggleDebugTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleDebugTrayCommand() : base(ConsoleTray.DebugConsole, "InfoButton.png") { }
  }
}
