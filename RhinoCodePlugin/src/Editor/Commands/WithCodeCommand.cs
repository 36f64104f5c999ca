using Eto.Forms;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Command implementation marked for the sake of command control, inherited
  /// declarations won't control a command's state if the <see cref="RCEState.State"/>
  /// didn't change.
  /// </summary>
  abstract class WithCodeCommand : BaseCommand
  {
    public WithCodeCommand() { }
    public WithCodeCommand(string iconResource) : base(iconResource) { }

    /// <summary>
    /// Update the enables state of the <see cref="Command"/>.
    /// </summary>
    /// <param name="rce"></param>
    public override void UpdateState(RCE rce)
    {
      // Enabled only while a code is being edited; idle or unset editors have no code to act on.
      switch (rce.ActiveState.CurrentState)
      {
        case RCEState.State.EditingCode:
          Enabled = true;
          break;
        case RCEState.State.NotSet:
        case RCEState.State.Idling:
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
