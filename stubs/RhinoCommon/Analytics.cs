// Stand-in for the host application's SDK: the analytics service. This one sends nothing.
namespace Rhino.Runtime
{
    public partial class Analytics
    {
        public Analytics(string trackingId, string applicationName, string platform, string channel, string version)
        {
        }

        public void Send(string category, string action, string label, uint value)
        {
        }
    }
}
