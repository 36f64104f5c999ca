/*
 * Tray command that expands the consoles panel and activates the terminal tray, bound to the grave
 * key and shown with the terminal icon.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleTerminalTray", "Open Terminal", "Open terminal panel", Keys.Grave, true, false)]
  class ToggleTerminalTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleTerminalTrayCommand() : base(ConsoleTray.Terminal, "TerminalButton.png") { }
  }
}
