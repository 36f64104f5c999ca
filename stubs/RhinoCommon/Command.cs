// Stand-in for the host application's SDK: commands. The host runs a typed command word through
// Command.Run.
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.PlugIns;

namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel,
        Nothing
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    public abstract class Command
    {
        static readonly List<Command> s_commands = new List<Command>();

        PlugIn _plugIn;

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal static void Register(Command command, PlugIn plugIn)
        {
            command._plugIn = plugIn;
            s_commands.Add(command);
        }

        /// <summary>
        /// Host entry point: runs the command whose EnglishName is word, scripted when word starts
        /// with '-'. Loads its plug-in first if needed; an exception the command throws is
        /// printed. False for an unknown command.
        /// </summary>
        public static bool Run(string word)
        {
            var scripted = word.StartsWith("-");
            var name = scripted ? word.Substring(1) : word;
            var command = s_commands.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                RhinoApp.WriteLine($"Unknown command: {word}");
                return false;
            }

            if (command._plugIn.EnsureLoaded())
            {
                try
                {
                    command.RunCommand(RhinoDoc.ActiveDoc, scripted ? RunMode.Scripted : RunMode.Interactive);
                }
                catch (Exception xcp)
                {
                    RhinoApp.WriteLine($"Command {command.EnglishName} failed: {xcp}");
                }
            }
            return true;
        }
    }
}
