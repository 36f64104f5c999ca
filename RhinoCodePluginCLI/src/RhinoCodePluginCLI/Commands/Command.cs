/*
 * Base for CLI subcommands. Each one supplies Usage text and an async ExecuteAsync over the parsed
 * arguments, using the shared logger.
 */
using System.Threading.Tasks;


namespace RhinoCodePluginCLI.Commands
{
    abstract class Command
    {
        public abstract string Usage { get;}
  
        protected ConsoleLogger ConsoleLogger { get; }

        public Command(ConsoleLogger logger)
        {
            ConsoleLogger = logger;
        }

        public abstract Task ExecuteAsync(RCRPipeCLI.Args args);
    }
}
