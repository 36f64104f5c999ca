namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Named callbacks that native code runs.
  /// </summary>
  internal static class CallsFromCpp
  {
    /// <summary>
    /// Run once the host has finished its start-up.
    /// </summary>
    internal static void RhinoInitializationComplete(object sender, Rhino.Runtime.NamedParametersEventArgs args)
    {
      Rhino.Runtime.HostUtils.DebugString("RhinoWindows: host initialization complete");
    }
  }
}
