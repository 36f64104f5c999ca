using Eto.Forms;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Command implementation marked for the sake of command control, inherited
  /// declarations won't control a command's state if the <see cref="RCEState.State"/>
  /// didn't change.
  /// </summary>
  abstract class WithEditorCommand : BaseCommand
  {
    public WithEditorCommand() { }
    public WithEditorCommand(string iconResource) : base(iconResource) { }

    /// <summary>
    /// Update the enables state of the <see cref="Command"/>.
    /// </summary>
    /// <param name="rce"></param>
    public override void UpdateState(RCE rce)
    {
      // Enabled whenever the editor is usable, with or without an open code, and disabled while
      // unset or busy.
      switch (rce.ActiveState.CurrentState)
      {
        case RCEState.State.EditingCode:
        case RCEState.State.Idling:
          Enabled = true;
          break;
        case RCEState.State.NotSet:
          Enabled = false;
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
