namespace RhinoCodePlugin.Editor
{
  /// <summary>
  /// Interface to be implemented by classes that needs a <see cref="Style.RCEStyle"/>.
  /// </summary>
  interface IStyledControl
  {
    /// <summary>
    /// This is called when the editor's active style changes so icons and colours can be reloaded.
    /// </summary>
    void UpdateStyle(RCE rce);
  }
}
