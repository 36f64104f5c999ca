/*
 * Client side of the pipe protocol: each post opens a new connection to a host's pipe, writes one
 * JSON request line, reads one JSON response line and closes. GetInstances finds every listed pipe
 * through RCPPipeInfo and asks each for its status, keeping only the hosts that answer with a
 * status. Failures do not escape PostAsync; they come back as an ErrorResponse, which the typed
 * helpers turn into null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Logging;

using RhinoCodePlugin.Remote.Api;
using RhinoCodePlugin.Remote.Api.Requests;
using RhinoCodePlugin.Remote.Api.Responses;

namespace RhinoCodePlugin.Remote.Client
{
    internal class RCRPipeClient : IRemoteClient
    {
        /// <summary>
        /// Optional and shared by all instances; while it is null, the debug and error messages are
        /// skipped.
        /// </summary>
        public static ILogger Logger { get; set; }

        public RCPPipeInfo PipeInfo { get; }

        /// <summary>
        /// The argument is a pipe path parsed by RCPPipeInfo, which throws if the path holds no
        /// plugin pipe name.
        /// </summary>
        public RCRPipeClient(string serverId)
        {
            PipeInfo = new RCPPipeInfo(serverId);
        }

        public RCRPipeClient(RCPPipeInfo pipeInfo)
        {
            this.PipeInfo = pipeInfo;
        }

        async Task<IEnumerable<RhinoStatusResponse>> IRemoteClient.GetInstances()
        {
            return await RCRPipeClient.GetInstances();
        }

        public static async Task<IEnumerable<RhinoStatusResponse>> GetInstances()
        {
            var rhinoStats = new List<RhinoStatusResponse>();

            // Pipes are queried one after another, so each unreachable pipe adds its connect wait
            // before the next one is tried.
            foreach(var pipeInfo in RCPPipeInfo.GetPipes())
            {
                RCRPipeClient.Logger?.Debug($"Found pipe at {pipeInfo.Location}");
                var client = new RCRPipeClient(pipeInfo);
                var stats = await client.GetStatusAsync();
                if (stats != null)
                {
                    rhinoStats.Add(stats);
                }
            }

            return rhinoStats;
        }

        public async Task<RhinoStatusResponse> GetStatusAsync()
        {
            var getStatus = new RhinoStatusGetRequest();
            // An ErrorResponse, a null from an unmapped tag, or any other type fails this pattern
            // and gives null.
            if (await PostAsync(getStatus) is RhinoStatusResponse res)
            {
                return res;
            }
            return null;
        }

        public async Task<ScriptExecResponse> PostExecuteScriptAsync(ScriptExecRequest script)
        {
            if (await PostAsync(script) is ScriptExecResponse res)
            {
                return res;
            }
            return null;
        }

        private async Task<RemoteResponse> PostAsync(RemoteRequest request)
        {
            // The blocking pipe I/O runs on a pool thread, so the caller's thread is not held
            // while it waits.
            return await Task.Run(() =>
            {
                RCRPipeClient.Logger?.Debug($"Connecting => {PipeInfo.Name}");
                using (var client = new NamedPipeClientStream(".", PipeInfo.Name, PipeDirection.InOut))
                {
                    try
                    {
                        // Waits at most 50 ms for the server. A host that is busy with another
                        // client, or has gone, raises TimeoutException.
                        client.Connect(50);

                        var writer = new StreamWriter(client);
                        var reader = new StreamReader(client);

                        // One line per message works because the serializer's default output
                        // contains no line breaks; newlines inside strings are escaped.
                        var payload = request.Serialize();
                        RCRPipeClient.Logger?.Debug($"Request => {payload}");
                        writer.WriteLine(payload);
                        writer.Flush();

                        // If the server closes without answering, the line is null, Deserialize
                        // throws, and control lands in the general catch below.
                        var response = reader.ReadLine();
                        RCRPipeClient.Logger?.Debug($"Response => {response}");
                        return RemoteResponse.Deserialize(response);
                    }
                    catch (TimeoutException timeout)
                    {
                        RCRPipeClient.Logger?.Error($"Post timeout on {PipeInfo.Name}");
                        return new ErrorResponse()
                        {
                            Message = timeout.Message,
                            StackTrace = timeout.StackTrace
                        };
                    }
                    catch (Exception xcp)
                    {
                        RCRPipeClient.Logger?.Error($"Post error {xcp.Message}");
                        return new ErrorResponse()
                        {
                            Message = xcp.Message,
                            StackTrace = xcp.StackTrace
                        };
                    }
                }
            });
        }
    }
}
