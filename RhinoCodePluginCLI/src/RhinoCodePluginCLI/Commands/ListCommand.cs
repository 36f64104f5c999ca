/*
 * Implements "list": it queries every discovered pipe for status and prints the replies, either as
 * JSON or as an aligned table with one row per instance.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;


using RhinoCodePlugin.Remote.Client;
using RhinoCodePlugin.Remote.Api.Responses;

namespace RhinoCodePluginCLI.Commands
{
    class ListCommand : Command
    {
        public override string Usage { get; } = @"Usage:  rhinocode [OPTIONS] list

List all running instances of Rhino3D
";
        public ListCommand(ConsoleLogger logger)
            : base(logger)
        { }

        public override async Task ExecuteAsync(RCRPipeCLI.Args args)
        {
            // Routing the pipe client's debug output to this logger shows each discovered pipe and
            // every request and response when -v is given.
            RCRPipeClient.Logger = ConsoleLogger;

            if (args.OutputJson)
            {
                // Serializes the list as RhinoStatusResponse, so keys follow the JsonPropertyName
                // attributes, such as "pipeId", "$type" and "$meta".
                Console.WriteLine(JsonSerializer.Serialize(await RCRPipeClient.GetInstances()));
            }
            else
            {
                // PID is right-aligned in 10 characters, so 1234 prints as six spaces then "1234".
                // ID and DOC are left-aligned and padded to 30 and 20 characters.
                var spanPid = "{0,10} ";
                var spanId = "{0,-30} ";
                var spanDoc = "{0,-20} ";
                var spanPath = "{0}";

                Console.WriteLine(String.Format("{0,10} {1,-30} {2,-20} {3}", "PID", "ID", "DOC", "PATH"));

                foreach (RhinoStatusResponse resp in await RCRPipeClient.GetInstances())
                {
                    // A null ActiveDocument formats as empty text, so the DOC and PATH columns are
                    // left blank.
                    Console.WriteLine(
                        String.Format(spanPid, resp.ProcessId) +
                        String.Format(spanId, resp.Id) +
                        String.Format(spanDoc, resp.ActiveDocument?.Title) +
                        String.Format(spanPath, resp.ActiveDocument?.Location)
                    );
                }
            }
        }
    }
}
