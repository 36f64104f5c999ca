/*
 * Finds the named pipes of running servers and derives each one's name, process id and location.
 * GetPipes lists the platform pipe directory — "\\.\pipe\" on Windows, and elsewhere the temp
 * folder with a "CoreFxPipe_" file prefix — and keeps only paths that the pid regex matches. The
 * parameterless constructor describes the pipe for the current process instead. Name is the bare
 * pipe name used to connect, while Location is the full path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RhinoCodePlugin.Remote.Client
{
    public class RCPPipeInfo
    {
        private static string s_namePrefix { get; } = "rhinocode_remotepipe";
        /// <summary>
        /// The pattern is not anchored, so it can match anywhere in a full path. For example,
        /// "/tmp/CoreFxPipe_rhinocode_remotepipe_1234" yields pid 1234.
        /// </summary>
        private static Regex s_pipeNameParser { get; } = new Regex(s_namePrefix + "_(?<pid>\\d+)");

        public static IEnumerable<RCPPipeInfo> GetPipes()
        {
            // The wildcard narrows the listing to the prefix, and the regex below then requires
            // the trailing digits.
            string pattern = GetPipesFilePrefix() + s_namePrefix + "*";
            List<RCPPipeInfo> infos = new List<RCPPipeInfo>();
            string[] files = Directory.GetFiles(GetPipesDirectory(), pattern);
            foreach (string pipePath in files)
            {
                if (s_pipeNameParser.IsMatch(pipePath))
                {
                    infos.Add(new RCPPipeInfo(pipePath));
                }
            }
            return infos;
        }

        public string Name { get; }
        public int ProcessId { get; }
        public string Location { get; }

        public RCPPipeInfo()
        {
            ProcessId = Process.GetCurrentProcess().Id;
            Name = $"{s_namePrefix}_{ProcessId}";
            Location = GetPipePath(Name);
        }

        public RCPPipeInfo(string pipePath)
        {
            var match = s_pipeNameParser.Match(pipePath);
            if (match.Success)
            {
                // When the digits overflow an int, for example eleven 9s, TryParse fails and
                // ProcessId stays 0.
                if (Int32.TryParse(match.Groups["pid"].Value, out int pid))
                {
                    ProcessId = pid;
                }
                // Name is rebuilt from the parsed pid rather than copied from the path, so a pid
                // that failed to parse gives "rhinocode_remotepipe_0".
                Name = $"{s_namePrefix}_{ProcessId}";
                Location = pipePath;
            }
            else
            {
                // RCRPipeClient(string) reaches this throw for an id that lacks the prefix and
                // digits, and ScriptCommand catches it.
                throw new Exception($"Incompatible pipe at \"{pipePath}\"");
            }
        }

        static string GetPipePath(string pipeName)
        {
            return Path.Combine(GetPipesDirectory(), GetPipesFilePrefix() + pipeName);
        }

        static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        static string GetPipesDirectory()
        {
            // elsewhere a named pipe is a socket file in the temp folder
            if (!IsWindows)
                return Path.GetTempPath();
            return @"\\.\pipe\";
        }

        static string GetPipesFilePrefix()
        {
            return IsWindows ? string.Empty : "CoreFxPipe_";
        }

    }
}
