using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Host
{
    /// <summary>
    /// Does the host application's part: opens the one document, loads the plug-ins beside
    /// Host.exe, then runs the commands typed on standard input until end of input.
    /// Usage: Host.exe [document path]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            RhinoDoc.OpenDocument(args.Length > 0 ? args[0] : null);
            // Typed lines are echoed when they do not come from a terminal, so the output reads
            // like a command history.
            RhinoApp.SetCommandLineInput(Console.In, Console.IsInputRedirected);
            // The host's native constraints library gets its managed functions before any plug-in
            // calls it.
            ConstraintsStandIn.Library.Install();

            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                var assembly = LoadPlugInAssembly(file);
                if (assembly != null)
                {
                    PlugIn.LoadPlugIns(assembly);
                }
            }

            // The languages are made now, so that they initialize while the host waits for input.
            Rhino.Runtime.Code.RhinoCode.Languages.Query();

            while (true)
            {
                RhinoApp.Write("Command: ");
                var word = RhinoApp.ReadCommandLineWord();
                if (word == null)
                {
                    break;
                }
                if (word.Length > 0)
                {
                    Command.Run(word);
                }
            }

            PlugIn.ShutdownPlugIns();
            // Ends the process like an application does, without aborting the plug-ins' background
            // threads (which Mono does when Main returns, and which they would log as errors).
            Environment.Exit(0);
        }

        /// <summary>
        /// Loads the assembly at file; returns it when it builds on the SDK (it may hold plug-ins),
        /// otherwise null.
        /// </summary>
        static Assembly LoadPlugInAssembly(string file)
        {
            try
            {
                var assembly = Assembly.LoadFrom(file);
                return assembly.GetReferencedAssemblies().Any(a => a.Name == "RhinoCommon") ? assembly : null;
            }
            catch (BadImageFormatException)
            {
                // Not a managed assembly.
                return null;
            }
            catch (FileLoadException xcp)
            {
                RhinoApp.WriteLine($"Unable to load {file}: {xcp.Message}");
                return null;
            }
        }
    }
}
