/*
 * Implements "script": it picks a target server and sends a request to run a script file there,
 * then logs the job id from the reply. The target is the id given after --rhino or -r; otherwise
 * it is the first instance that answered a status request. Failures to build the client or read
 * the reply are caught and logged at Critical.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RhinoCodePlugin;
using RhinoCodePlugin.Remote.Client;
using RhinoCodePlugin.Remote.Api.Requests;

namespace RhinoCodePluginCLI.Commands
{
    class ScriptCommand : Command
    {
        public override string Usage { get; } = @"Usage:  rhinocode [OPTIONS] script PATH

Run given script in Rhino3D

Arguments:
  PATH        Full path of script to be executed

Options:
  -D, --debug              Enable debug mode
";
        public ScriptCommand(ConsoleLogger logger)
            : base(logger)
        { }

        /// <summary>
        /// With no --rhino (or -r), uses the first instance that answered a status request.
        /// </summary>
        public override async Task ExecuteAsync(RCRPipeCLI.Args args)
        {
            // "--rhino" is checked first. The value is the token that follows the flag, or null
            // when the flag is last or absent.
            string rhinoId = args.GetArgValue("--rhino") ?? args.GetArgValue("-r");
            // The path is the token after the "script" subcommand itself, so "rhinocode script
            // C:\a.py" yields "C:\a.py".
            string scriptFile = args.GetArgValue("script");
            RCRPipeClient.Logger = ConsoleLogger;

            // An empty value, as in "-r """, also falls through to automatic selection.
            if (String.IsNullOrEmpty(rhinoId))
            {
                var instances = await RCRPipeClient.GetInstances();
                var instance = instances.FirstOrDefault();
                if (instance != null)
                {
                    // This is the pipe name, for example "rhinocode_remotepipe_1234", which the
                    // RCRPipeClient(string) constructor parses back into pipe details.
                    rhinoId = instance.Id;
                }
                else
                {
                    ConsoleLogger.Critical($"Can not determine target Rhino. --rhino is not provided and no running instance of Rhino detected.");
                    return;
                }
            }

            try
            {
                // An id that doesn't match the pipe pattern makes RCPPipeInfo throw here, and the
                // catch below logs it.
                var client = new RCRPipeClient(rhinoId);
                // RemoteRequest.Serialize keeps nulls, so this request is sent with "language":
                // null and "configs": "".
                var script = new ScriptExecRequest()
                {
                    Location = scriptFile,
                    Language = null,
                    Configs = string.Empty
                };

                // When the reply is not a ScriptExecResponse, resp is null. Reading JobId then
                // throws, and the catch below logs that case.
                var resp = (await client.PostExecuteScriptAsync(script));

                // Info is below the default Critical threshold, so this line prints only with -v
                // or --verbose.
                ConsoleLogger.Info($"Script exec submittted with id -> {resp.JobId}");
            }
            catch (Exception err)
            {
                ConsoleLogger.Critical($"Failed to connect to rhino with id {rhinoId} | {err}");
            }
        }
    }
}
