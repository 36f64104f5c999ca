/*
 * Starts the new-code flow by handing execution to NewCodeOfLanguageCommand through
 * RunFromCommands. This class itself only decides when the button is enabled.
 */
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.newCode", "New", "Create New Code", Eto.Forms.Keys.N)]
  class NewCodeCommand : BaseCommand
  {
    public NewCodeCommand() : base("NewButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      RunFromCommands<NewCodeOfLanguageCommand>(rce);
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      // Enabled only in Idling and EditingCode. NotSet and the restoring, playing, playing-forever
      // and debugging states all disable it.
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          Enabled = false;
          break;
        case RCEState.State.Idling:
        case RCEState.State.EditingCode:
          Enabled = true;
          break;
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }
}
