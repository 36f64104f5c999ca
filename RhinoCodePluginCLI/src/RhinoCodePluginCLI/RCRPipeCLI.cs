/*
 * Entry point of the rhinocode CLI. Main parses the raw arguments once into Args and handles
 * --version first. It then sets the shared logger's level and picks a subcommand, which either
 * prints its usage when --help is present or runs to completion synchronously. Args answers flag
 * questions by exact token matching and reads option values as the token that follows the option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using RhinoCodePluginCLI.Commands;

namespace RhinoCodePluginCLI
{
    class RCRPipeCLI
    {
        /// <summary>
        /// Main prints only the Major, Minor and Build parts of this version.
        /// </summary>
        public static Version Version { get; } = Assembly.GetExecutingAssembly().GetName().Version;
        public static string Usage { get; } =
@"Usage:  rhinocode [OPTIONS] COMMAND

RhinoCode command line interface

Options:
  -V, --version            Print version of this utility
  -v, --verbose            Enable verbose reporting
  -r, --rhino string       Use this instance of Rhino3D
  -j, --json               JSON output for robots

Commands:
  list        List all running instances of Rhino3D
  script      Run given script in Rhino3D
  cmd         Run given command in Rhino3D

Run 'rhinocode COMMAND --help' for more information on a command";

        static ConsoleLogger ConsoleLogger { get;  } = new ConsoleLogger();

        static void Main(string[] args)
        {
            var argsParsed = new Args(args);

            // Checked before anything else, so "-V" anywhere wins over any subcommand and ends the
            // process.
            if (argsParsed.PrintVersion)
            {
                // Print version and exit
                Console.WriteLine($"{Version.Major}.{Version.Minor}.{Version.Build}");
                Environment.Exit(0);
            }

            // The level is set before the first log call, so the argument dump below appears only
            // with -v.
            ConsoleLogger.Level = ConsoleLogger.ParseLogLevel(argsParsed);
            ConsoleLogger.Debug($"Arguments: {String.Join(";", args)}");

            if (args.Any())
            {
                Command cmd;

                // Matching is by whole token in the order list, script, cmd, regardless of
                // position. So "script list" runs ListCommand, while "script list.py" runs
                // ScriptCommand.
                if (args.Contains("list"))
                {
                    cmd = new ListCommand(ConsoleLogger);
                }
                else if (args.Contains("script"))
                {
                    cmd = new ScriptCommand(ConsoleLogger);
                }
                else if (args.Contains("cmd"))
                {
                    cmd = new CmdCommand(ConsoleLogger);
                }
                else
                {
                    // Unknown input prints the general usage and returns without calling
                    // Environment.Exit.
                    Console.WriteLine(Usage);
                    return;
                }

                // "--help" anywhere, even after the script path, shows the subcommand's usage
                // instead of running it.
                if (args.Contains("--help"))
                {
                    Console.WriteLine(cmd.Usage);
                }
                else
                {
                    // Blocks Main until the async command finishes, because Main itself is
                    // synchronous.
                    cmd.ExecuteAsync(argsParsed).GetAwaiter().GetResult();
                }
                return;
            }
            else
            {
                Console.WriteLine(Usage);
            }

            // Reached only from the no-arguments branch, since every path that chose a command, or
            // failed to, has already returned.
            Environment.Exit(0);
        }


        internal class Args
        {
            /// <summary>
            /// Kept as given, so both IndexOf and the flag checks work on the original token order.
            /// </summary>
            readonly IList<string> _args;

            public bool PrintVersion {  get; }
            public bool IsVerbose { get; }
            public bool OutputJson { get; }

            public Args(IList<string> args)
            {
                _args = args;

                // Flags must appear as separate, exact tokens, so a combined form such as "-vj"
                // sets neither IsVerbose nor OutputJson.
                PrintVersion = new List<string>() { "-V", "--version" }.Any((x) => _args.Contains(x));
                IsVerbose = new List<string>() { "-v", "--verbose" }.Any((x) => _args.Contains(x));
                OutputJson = new List<string>() { "-j", "--json" }.Any((x) => _args.Contains(x));
            }

            public int GetArg(string argName)
            {
                // Returns the first occurrence, or -1 when the token is absent.
                return _args.IndexOf(argName);
            }

            public string GetArgValue(string argName)
            {
                int index = GetArg(argName);

                if (index >= 0)
                {
                    // ElementAtOrDefault gives null when the option is the last token; for
                    // example, args ["script"] yields null for "script".
                    return _args.ElementAtOrDefault(index + 1);
                }

                return null;
            }
        }
    }
}
