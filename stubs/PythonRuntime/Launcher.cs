// Stand-in for python.exe of the Windows runtime archive that the Python language (RhinoCPython) deploys:
// a launcher that runs Debian's python3 with the same arguments, in the same folder, and exits
// with its exit code. It stands for the Windows platform that the archive was built for, so a pip
// install of wheel files names that platform to pip.
using System;
using System.Diagnostics;
using System.Linq;

namespace PythonLauncher
{
    static class Program
    {
        const string Python = "/usr/bin/python3";

        static readonly string[] s_windowsPlatform = { "--platform", "win_amd64", "--python-version", "3.9", "--implementation", "cp", "--abi", "cp39", "--only-binary=:all:" };

        static int Main(string[] args)
        {
            var startInfo = new ProcessStartInfo(Python, string.Join(" ", PlatformArguments(args).Select(Quote)))
            {
                UseShellExecute = false,
            };
            // The Windows-only extended-length home (\\?\...) means nothing to this Python.
            if (startInfo.EnvironmentVariables["PYTHONHOME"]?.StartsWith(@"\\?\") == true)
                startInfo.EnvironmentVariables.Remove("PYTHONHOME");

            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// "-m pip install" with a wheel file among its arguments gets the Windows platform.
        /// </summary>
        internal static string[] PlatformArguments(string[] args)
        {
            var install = Array.IndexOf(args, "install");
            var isPipInstall = args.Length > 2 && args[0] == "-m" && args[1] == "pip" && install > 1;
            if (!isPipInstall || !args.Any(a => a.EndsWith(".whl", StringComparison.OrdinalIgnoreCase)))
                return args;
            return args.Take(install + 1).Concat(s_windowsPlatform).Concat(args.Skip(install + 1)).ToArray();
        }

        static string Quote(string arg) => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
