namespace RhinoCodePlugin.Editor.Panels
{
  /// <summary>
  /// Available command prompt output tabs.
  /// </summary>
  enum ConsoleTray
  {
    /// <summary>
    /// Each value names one output tab of the console.
    /// </summary>
    Terminal,
    Errors,
    Warnings,
    Information,
    DebugConsole
  }
}
