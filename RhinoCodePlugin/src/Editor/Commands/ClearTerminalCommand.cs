/*
 * Command built on the code-requiring base that empties the terminal console's contents; the other
 * trays and the panel's collapsed state are left as they are.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.clearTerminal", "Clear Terminal", "Clears output terminal", Keys.None, true, false)]
  class ClearTerminalCommand : WithCodeCommand
  {
    public ClearTerminalCommand() : base("DefaultButton.png") { }

    public ClearTerminalCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Consoles.Terminal.ClearContents();
    }
  }
}
