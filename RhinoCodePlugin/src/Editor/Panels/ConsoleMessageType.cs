namespace RhinoCodePlugin.Editor.Panels
{
  /// <summary>
  /// Represents the command prompt output or error messages types.
  /// </summary>
  enum ConsoleMessageType
  {
    /// <summary>
    /// Severity order runs from Ok up to Error.
    /// </summary>
    Ok,
    Information,
    Warning,
    Error
  }
}
