/*
 * Flips the consoles bottom panel between collapsed and expanded on each run; the active tray is
 * left unchanged.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.toggleConsoles", "Toggle Consoles", "Toggle Consoles Bottom Panel", Keys.None, true, false)]
  class ConsoleToggleCommand : WithCodeCommand
  {
    public ConsoleToggleCommand() : base("ConsoleToggle.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Consoles.Collapsed = !rce.Consoles.Collapsed;
    }
  }
}
