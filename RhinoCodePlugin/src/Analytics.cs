/*
 * Sends usage events to an analytics tracker built from this build's constants. The shorter Send
 * overloads chain down to the four-argument one: a missing action or label becomes null and a
 * missing value becomes 1.
 */
using Rhino.Runtime;

public static class Analytics
{
    public static void Send(string Category, string Action, string Label, uint Value)
    {
        // The name is fully qualified because inside this class the bare name Analytics binds to
        // the class itself. A new tracker is built on every call, and the platform is chosen at
        // run time.
        var analytics = new Rhino.Runtime.Analytics(
             RhinoBuildConstants.GoogleAnalyticsRhinoTrackingID,
             "Rhino",
             HostUtils.RunningOnWindows ? "Windows" : "Mac",
             "WIP",
             RhinoBuildConstants.VERSION_STRING
        );
        analytics.Send(Category, Action, Label, Value);
    }

    public static void Send(string Category, string Action, string Label)
    {
        Send(Category, Action, Label, 1);
    }

    public static void Send(string Category, string Action)
    {
        Send(Category, Action, null);
    }

    public static void Send(string Category)
    {
        Send(Category, null);
    }
}
