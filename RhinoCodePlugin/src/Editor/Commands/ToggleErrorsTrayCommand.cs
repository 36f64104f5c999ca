/*
 * Tray command that expands the consoles panel and activates the errors tray, bound to F5 and
 * shown with the error icon.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleErrorsTray", "Open Errors", "Open errors panel", Keys.F5, true, false)]
  class ToggleErrorsTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleErrorsTrayCommand() : base(ConsoleTray.Errors, "ErrorButton.png") { }
  }
}
