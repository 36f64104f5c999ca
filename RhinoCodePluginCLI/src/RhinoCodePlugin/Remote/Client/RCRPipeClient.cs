/*
 * Talks to servers over local named pipes, opening one connection per request: it writes one JSON
 * line and reads one JSON line back. GetInstances discovers pipes through RCPPipeInfo and asks
 * each for its status. GetStatusAsync and PostExecuteScriptAsync wrap PostAsync and return null
 * when the reply is a different type, including the ErrorResponse that PostAsync builds on
 * failure. Logger is static and shared by all clients; commands set it before calling, and while
 * it is null nothing is logged.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Logging;

using RhinoCodePlugin.Remote.Api;
using RhinoCodePlugin.Remote.Api.Responses;
using RhinoCodePlugin.Remote.Api.Requests;
using System.Security.Principal;

namespace RhinoCodePlugin.Remote.Client
{
    interface IRemoteClient
    {
        Task<IEnumerable<RhinoStatusResponse>> GetInstances();
        Task<RhinoStatusResponse> GetStatusAsync();
        Task<ScriptExecResponse> PostExecuteScriptAsync(ScriptExecRequest script);
    }

    internal class RCRPipeClient : IRemoteClient
    {

        public static ILogger Logger { get; set; } = null;

        public RCPPipeInfo PipeInfo { get; }


        public RCRPipeClient(string serverId)
        {
            PipeInfo = new RCPPipeInfo(serverId);
        }


        public RCRPipeClient(RCPPipeInfo pipeInfo)
        {
            PipeInfo = pipeInfo;
        }


        /// <summary>
        /// An interface member can't be satisfied by a static method, so this explicit
        /// implementation forwards to the static GetInstances.
        /// </summary>
        async Task<IEnumerable<RhinoStatusResponse>> IRemoteClient.GetInstances()
        {
            return await GetInstances();
        }

        public async static Task<IEnumerable<RhinoStatusResponse>> GetInstances()
        {
            var rhinoStats = new List<RhinoStatusResponse> { };
            var pipes = RCPPipeInfo.GetPipes();
            foreach (RCPPipeInfo pipe in pipes)
            {
                Logger?.Debug("Found pipe at " + pipe.Location);
                var pipeClient = new RCRPipeClient(pipe);
                // Pipes are queried one after another, so each unresponsive pipe can add up to the
                // 50 ms connect timeout to the scan.
                var res = await pipeClient.GetStatusAsync();
                // Timeouts and errors arrive here as null, so those pipes are left out of the list
                // rather than failing the scan.
                if (res != null)
                {
                    rhinoStats.Add(res);
                }
            }
            return rhinoStats;
        }

        public async Task<RhinoStatusResponse> GetStatusAsync()
        {
            var req = new RhinoStatusGetRequest();
            if ((await PostAsync(req)) is RhinoStatusResponse res)
            {
                return res;
            }
            return null;
        }

        public async Task<ScriptExecResponse> PostExecuteScriptAsync(ScriptExecRequest script)
        {
            if ((await PostAsync(script)) is ScriptExecResponse res)
            {
                return res;
            }
            return null;
        }

        async Task<RemoteResponse> PostAsync(RemoteRequest request)
        {
            // The connect, write and read calls block, so they run on a pool thread, keeping the
            // caller's await non-blocking.
            return await Task.Run<RemoteResponse>(() =>
            {
                Logger?.Debug("Connecting => " + PipeInfo.Name);
                using (var pipe = new NamedPipeClientStream(".", PipeInfo.Name, PipeDirection.InOut))
                {
                    try
                    {
                        // Connect waits at most 50 ms for the server and throws TimeoutException
                        // if it doesn't accept in time.
                        pipe.Connect(50);

                        var writer = new StreamWriter(pipe);
                        var reader = new StreamReader(pipe);

                        string serialized = request.Serialize();
                        Logger?.Debug("Request => " + serialized);
                        // Messages are delimited by newlines. Flush must push the line out before
                        // ReadLine waits, or both ends would block.
                        writer.WriteLine(serialized);
                        writer.Flush();

                        string response = reader.ReadLine();
                        Logger?.Debug("Response => " + response);
                        // ReadLine returns null if the server closes without replying, and
                        // deserializing null throws into the general catch below.
                        return RemoteResponse.Deserialize(response);
                    }
                    catch (TimeoutException err)
                    {
                        Logger?.Error("Post timeout on " + PipeInfo.Name);
                        return new ErrorResponse() { Message = err.Message, StackTrace = err.StackTrace };
                    }
                    catch (Exception err)
                    {
                        Logger?.Error("Post error " + err.Message);
                        return new ErrorResponse() { Message = err.Message, StackTrace = err.StackTrace };
                    }
                }
            });
        }
    }
}
