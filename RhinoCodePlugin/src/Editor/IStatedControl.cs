/*
 * Implemented by BaseCommand, whose subclasses set Enabled from the editor's current state.
 */
namespace RhinoCodePlugin.Editor
{
  interface IStatedControl
  {
    void UpdateState(RCE rce);
  }
}
