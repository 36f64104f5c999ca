/*
 * Each run clears any title bar message in the consoles, then builds and shows a fresh command
 * prompt window for the editor.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Dialogs;
using Rhino.Runtime.Code;

using static RhinoCodePlugin.Editor.RCEState;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.openCommandPrompt", "Open Command Prompt", "Open command prompt", Eto.Forms.Keys.Shift | Eto.Forms.Keys.P, false, false)]
  class OpenCommandPromptCommand : BaseCommand
  {
    public OpenCommandPromptCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Consoles.ClearTitleBarMessage();
      var prompt = new CommandPrompt(rce);
      prompt.Show();
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      // Relies on the declared order of State: every state whose value is at or below EditingCode
      // enables the command, and every later state disables it.
      Enabled = state.CurrentState <= State.EditingCode;
    }
  }
}
