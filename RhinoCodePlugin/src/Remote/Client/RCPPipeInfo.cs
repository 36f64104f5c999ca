/*
 * Names and locates the named pipes the plugin uses, one per process. The name is a fixed prefix
 * plus the process id, and the location is that name inside the platform's pipe directory.
 * GetPipes lists the existing pipes by scanning that directory and parsing the process id back out
 * of each path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace RhinoCodePlugin.Remote.Client
{
    public class RCPPipeInfo
    {
        static string s_namePrefix { get; } = "rhinocode_remotepipe";

        /// <summary>
        /// Matches anywhere in a path, so a temp-folder entry ending in
        /// "CoreFxPipe_rhinocode_remotepipe_4242" yields pid 4242.
        /// </summary>
        static Regex s_pipeNameParser { get; } = new Regex(s_namePrefix + @"_(?<pid>\d+)");

        public string Name { get; }

        public int ProcessId { get; }

        public string Location { get; }

        public RCPPipeInfo()
        {
            ProcessId = Process.GetCurrentProcess().Id;
            Name = $"{s_namePrefix}_{ProcessId}";
            Location = GetPipePath(Name);
        }

        /// <summary>
        /// Rebuilds the info from a listed path. The name is regenerated from the parsed id, while
        /// Location keeps the path exactly as given.
        /// </summary>
        public RCPPipeInfo(string pipePath)
        {
            var match = s_pipeNameParser.Match(pipePath);
            if (match.Success)
            {
                // If the digits do not fit in an int, ProcessId stays 0 and the name ends in "_0".
                if (Int32.TryParse(match.Groups["pid"].Value, out int val))
                {
                    ProcessId = val;
                }
                Name = $"{s_namePrefix}_{ProcessId}";
                Location = pipePath;
            }
            else
            { 
                throw new Exception($"Incompatible pipe at \"{pipePath}\"");
            }
        }

        public static IEnumerable<RCPPipeInfo> GetPipes()
        {
            // On Windows the pattern is just the prefix plus "*". Elsewhere "CoreFxPipe_" goes in
            // front, so only the plugin's socket files in the temp folder are listed.
            var searchPattern = GetPipesFilePrefix() + s_namePrefix + "*";
            var pipes = new List<RCPPipeInfo>();
            foreach(var pipe in Directory.GetFiles(GetPipesDirectory(), searchPattern))
            {
                // The wildcard also admits names without a numeric id. This check drops them
                // before the constructor could throw.
                if(s_pipeNameParser.IsMatch(pipe))
                {
                    pipes.Add(new RCPPipeInfo(pipe));
                }
            }
            return pipes;
        }

        static string GetPipePath(string pipeName)
        {
            return Path.Combine(GetPipesDirectory(), GetPipesFilePrefix() + pipeName);
        }

        static bool IsWindows => Rhino.Runtime.HostUtils.RunningOnWindows;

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
