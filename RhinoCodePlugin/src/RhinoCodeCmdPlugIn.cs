/*
 * Plugin entry point, loaded at startup. Loading hands the code logger to the pipe server and
 * starts the server, and shutdown calls the server's Stop.
 */
using System;
using System.IO;
using System.Reflection;

using Rhino.PlugIns;
using Rhino.Runtime.Code;

using RhinoCodePlugin.Remote.Server;

namespace RhinoCodePlugin
{
    public class RhinoCodeCmdPlugIn : PlugIn
    {
        /// <summary>
        /// One server per process, created with the class, so its pipe is named after this process.
        /// </summary>
        private static readonly RCRPipeServer s_pipeServer = new RCRPipeServer();

        public static RhinoCodeCmdPlugIn Instance { get; private set; }

        public RhinoCodeCmdPlugIn()
        {
            Instance = this;
        }

        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        public static Version PluginVersion { get; } = typeof(RhinoCodeCmdPlugIn).Assembly.GetName().Version;

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // Set this before Start; otherwise Start's opening log line is skipped because Logger
            // is still null.
            RCRPipeServer.Logger = RhinoCode.Logger;
            s_pipeServer.Start();

            return LoadReturnCode.Success;
        }

        protected override void OnShutdown()
        {
            s_pipeServer.Stop();
        }

        public static string PluginLocation
        {
            get
            {
                // The directory that contains the plugin assembly.
                var assemblyDirectoryPath = Path.GetDirectoryName(typeof(RhinoCodeCmdPlugIn).Assembly.Location);
                return assemblyDirectoryPath;
            }
        }
    }
}
