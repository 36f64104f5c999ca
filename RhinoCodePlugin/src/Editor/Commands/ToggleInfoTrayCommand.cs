/*
 * Tray command that expands the consoles panel and activates the information tray, bound to F7 and
 * shown with the info icon.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleInfoTray", "Open Info", "Open info panel", Keys.F7, true, false)]
  class ToggleInfoTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleInfoTrayCommand() : base(ConsoleTray.Information, "InfoButton.png") { }
  }
}
