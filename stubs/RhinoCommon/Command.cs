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
        Nothing,
        Failure
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    /// <summary>
    /// How the host runs a command; a script runner may run other commands with RhinoApp.RunScript.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Command.Style styles)
        {
            Styles = styles;
        }

        public Command.Style Styles { get; }
    }

    public abstract class Command
    {
        /// <summary>
        /// Kept inside Command, where a command's attributes find it, so that it does not clash
        /// with other types named Style where Rhino.Commands is imported.
        /// </summary>
        public enum Style
        {
            None,
            ScriptRunner
        }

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
        public static bool Run(string word) => Run(word, out _);

        internal static IEnumerable<Command> Of(PlugIn plugIn) => s_commands.Where(c => c._plugIn == plugIn);

        internal static bool Run(string word, out Result result)
        {
            result = Result.Cancel;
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
                    result = command.RunCommand(RhinoDoc.ActiveDoc, scripted ? RunMode.Scripted : RunMode.Interactive);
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
