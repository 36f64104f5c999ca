/*
 * Contract for controls that refresh their commands against a given editor instance.
 */
namespace RhinoCodePlugin.Editor
{
  interface ICommandsControl
  {
    void UpdateCommands(RCE rce);
  }
}
