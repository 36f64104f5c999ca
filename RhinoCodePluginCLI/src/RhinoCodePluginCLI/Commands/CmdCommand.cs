/*
 * Handles the "cmd" subcommand. It supplies Usage text for --help, and its ExecuteAsync writes a
 * fixed notice to the console without reading its arguments or contacting any server.
 */
using System;
using System.Threading.Tasks;

using RhinoCodePlugin;
using RhinoCodePlugin.Remote.Client;

namespace RhinoCodePluginCLI.Commands
{
    class CmdCommand : Command
    {
        public override string Usage { get; } = @"Usage:  rhinocode [OPTIONS] cmd COMMAND

Run given command in Rhino3D

Arguments:
  COMMAND     Rhino3D command and its arguments
";
        public CmdCommand(ConsoleLogger logger)
            : base(logger)
        { }

        public override async Task ExecuteAsync(RCRPipeCLI.Args args)
        {
            Console.WriteLine("This command is not implemented yet");
            await Task.CompletedTask;
        }
    }
}
