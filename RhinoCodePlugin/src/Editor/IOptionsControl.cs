/*
 * Contract for controls that refresh their options from a given editor instance.
 */
namespace RhinoCodePlugin.Editor
{
  interface IOptionsControl
  {
    void UpdateOptions(RCE rce);
  }
}
