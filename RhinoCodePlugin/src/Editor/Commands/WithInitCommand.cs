using Eto.Forms;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Command implementation marked for the sake of command controlling, inherited
  /// declarations won't control a command's state if the <see cref="RCEState.State"/>
  /// didn't change.
  /// </summary>
  abstract class WithInitCommand : BaseCommand
  {
    public WithInitCommand() { }
    public WithInitCommand(string iconResource) : base(iconResource) { }

    /// <summary>
    /// Update the enables state of the <see cref="Command"/>.
    /// </summary>
    /// <param name="rce"></param>
    public override void UpdateState(RCE rce)
    {
      // Enabled even in the NotSet state, so these commands can run before the editor is
      // initialised; disabled only while busy.
      var state = rce.ActiveState.CurrentState;
      switch (state)
      {
        case RCEState.State.NotSet:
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
