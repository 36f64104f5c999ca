/*
 * Sends editor analytics events under the fixed category "rhinocode.editor", with the value
 * defaulting to 1; each call goes straight to Analytics.Send.
 */
namespace RhinoCodePlugin
{
    public static class Telemetry
    {
        public static void SendAsync(string action, string label, uint value)
        {
            Analytics.Send("rhinocode.editor", action, label, value);
        }

        public static void SendAsync(string action, string label)
        {
            SendAsync(action, label, 1);
        }
    }
}
