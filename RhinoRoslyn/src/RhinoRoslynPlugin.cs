using System.IO;

using Rhino.PlugIns;

namespace RhinoRoslyn
{
    /// <summary>
    /// The part's plug-in; the host loads its assembly, where the language registry finds the C#
    /// and Visual Basic languages.
    /// </summary>
    public class RhinoRoslynPlugin : PlugIn
    {
        public static RhinoRoslynPlugin Instance { get; private set; }

        public RhinoRoslynPlugin()
        {
            Instance = this;
        }

        /// <summary>
        /// The folder this plug-in's assembly was loaded from; files installed with the plug-in
        /// sit there.
        /// </summary>
        public static string PluginLocation
        {
            get
            {
                return Path.GetDirectoryName(typeof(RhinoRoslynPlugin).Assembly.Location);
            }
        }
    }
}
