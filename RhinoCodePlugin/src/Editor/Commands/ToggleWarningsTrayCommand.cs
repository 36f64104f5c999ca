/*
 * Tray command that expands the consoles panel and activates the warnings tray, bound to F6 and
 * shown with the warning icon.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleWarningsTray", "Open Warnings", "Open warning panel", Keys.F6, true, false)]
  class ToggleWarningsTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleWarningsTrayCommand() : base(ConsoleTray.Warnings, "WarningButton.png") { }
  }
}
