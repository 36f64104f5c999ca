/*
 * Runs the plugin's pipe server. A background thread accepts one client at a time, reads a single
 * request line and answers it at once, but script jobs are only queued. Queued jobs run later, at
 * most one per Idle event of the host application, so scripts do not run on the pipe thread. The
 * static queue is the state shared between the pipe thread and the Idle handler. Start wires both
 * up, and when the serve loop ends, its finally block unhooks the Idle handler so nothing more is
 * dequeued.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Logging;

using RhinoCodePlugin.Remote.Api;
using RhinoCodePlugin.Remote.Api.Requests;
using RhinoCodePlugin.Remote.Api.Responses;
using RhinoCodePlugin.Remote.Client;

namespace RhinoCodePlugin.Remote.Server
{
    internal class RCRPipeServer : IRemoteServer
    {
        /// <summary>
        /// Static, so every server in the process shares one queue. ConcurrentQueue lets the pipe
        /// thread enqueue while the Idle handler dequeues.
        /// </summary>
        static readonly ConcurrentQueue<RemoteExecRequest> s_jobQueue = new ConcurrentQueue<RemoteExecRequest>();

        private readonly Thread _thread;

        public static ILogger Logger { get; set; }

        /// <summary>
        /// Built when the server is constructed, so the pipe is named after the current process id.
        /// </summary>
        public RCPPipeInfo PipeInfo { get; } = new RCPPipeInfo();

        public RCRPipeServer()
        {
            // A background thread does not keep the process alive at exit, even while it is
            // blocked in WaitForConnection.
            _thread = new Thread(Serve)
            {
                IsBackground = true
            };
        }

        /// <summary>
        /// Call this once only: starting the same Thread twice throws ThreadStateException.
        /// </summary>
        public void Start()
        {
            Logger?.Info($"RhinoCode server starting on {PipeInfo.Location}");
            _thread.Start();
            // The Idle hook is added after the thread starts; a job queued before the first Idle
            // event simply waits in the queue.
            RhinoApp.Idle += TakeOneRequest;
            // The handler is a new lambda on each call, so this subscription cannot be removed
            // later.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Stop();
            };
        }

        public void Stop()
        {
            RCRPipeServer.PurgePipe(PipeInfo);
        }

        public RhinoStatusResponse GetStatus(RhinoStatusGetRequest status)
        {
            RhinoCode.Logger.Info($"RhinoCode server received status request: {status}");

            // Document title, path and active viewport are null when there is no active document.
            // ProcessAge is rounded to the nearest minute by Convert.ToInt32, e.g. 90.6 minutes
            // since start gives 91.
            return new RhinoStatusResponse()
            {
                Id = PipeInfo.Name,
                ProcessId = PipeInfo.ProcessId,
                ProcessName = Process.GetCurrentProcess().ProcessName,
                ProcessVersion = RhinoApp.Version.ToString(),
                ProcessAge = Convert.ToInt32(DateTime.Now.Subtract(Process.GetCurrentProcess().StartTime).TotalMinutes),
                ActiveDocument = new RhinoStatusDocument()
                {
                    Title = RhinoDoc.ActiveDoc?.Name,
                    Location = RhinoDoc.ActiveDoc?.Path
                },
                ActiveViewport = RhinoDoc.ActiveDoc?.Views.ActiveView?.MainViewport?.Name
            };
        }

        public ScriptExecResponse PostExecuteScript(ScriptExecRequest script)
        {
            RhinoCode.Logger.Info($"RhinoCode server received remote script exec request: {script}");

            // The job is only queued here, and the reply goes back before the script runs, so the
            // reply confirms receipt, not success.
            s_jobQueue.Enqueue(script);

            return new ScriptExecResponse();
        }

        public RemoteExecResponse PostJob(RemoteExecRequest job)
        {
            RhinoCode.Logger.Info($"RhinoCode server received remote job: {job}");

            s_jobQueue.Enqueue(job);

            return new RemoteExecResponse();
        }

        void Serve()
        {
            try
            {
                // Serves one client per connection, one request line and one response line each,
                // then disposes the pipe; the next instance is made before that, so the pipe
                // never vanishes between two clients (where pipes are socket files, a client
                // that connects in that gap is reset).
                // PipeSecurity is Windows only; elsewhere the socket file is the user's own.
                var security = Rhino.Runtime.HostUtils.RunningOnWindows ? CreatePipeSecurity() : null;
                // Two instances at most: a second client waits on the next one until the current
                // connection has been served.
                NamedPipeServerStream NewServer() => new NamedPipeServerStream(PipeInfo.Name, PipeDirection.InOut, 2, PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, security);
                var next = NewServer();
                while (true)
                {
                    // The served instance is disposed at the end of each pass, after the reply has
                    // been written.
                    using var server = next;
                    server.WaitForConnection();
                    next = NewServer();

                    // A request that fails, e.g. from a client that leaves before sending a line,
                    // is logged and the loop moves to the next connection.
                    try
                    {
                        RhinoCode.Logger.Info("RhinoCode server client connected");

                        var reader = new StreamReader(server);
                        var writer = new StreamWriter(server);

                        void writeResponse(RemoteResponse response)
                        {
                            var payload = response.Serialize();
                            writer.WriteLine(payload);
                            writer.Flush();
                        }

                        // A request with an unknown $type deserializes to null and matches no
                        // case, so that client gets no reply line.
                        var request = RemoteRequest.Deserialize(reader.ReadLine());
                        switch(request)
                        {
                            // ScriptExecRequest must come before RemoteExecRequest, because a
                            // script request is also a RemoteExecRequest, as the shared job queue
                            // shows.
                            case ScriptExecRequest script:
                                writeResponse(PostExecuteScript(script));
                                break;
                            case RhinoStatusGetRequest status:
                                writeResponse(GetStatus(status));
                                break;
                            case RemoteExecRequest exec:
                                writeResponse(PostJob(exec));
                                break;
                        }
                    }
                    catch (Exception xcp)
                    {
                        RhinoCode.Logger.Error($"RhinoCode server request error: {xcp}");
                    }
                }
            }
            catch (Exception xcp)
            {
                Rhino.Runtime.Code.RhinoCode.Logger.Error($"RhinoCode server error: {xcp}");
            }
            finally
            {
                RhinoCode.Logger.Info("RhinoCode server shutting down");
                // Runs whenever the loop exits, e.g. after creating a pipe instance fails.
                RhinoApp.Idle -= TakeOneRequest;
            }
        }

        /// <summary>
        /// Builds the access list for the Windows pipe: the current user gets full control, and
        /// callers logged on through the network are denied.
        /// </summary>
        static PipeSecurity CreatePipeSecurity()
        {
            var security = new PipeSecurity();
            var currentUser = WindowsIdentity.GetCurrent().User;
            security.AddAccessRule(new PipeAccessRule(currentUser, PipeAccessRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.NetworkSid, null), PipeAccessRights.FullControl, AccessControlType.Deny));
            return security;
        }

        /// <summary>
        /// Runs on each Idle event and takes at most one job, so a burst of queued scripts runs one
        /// per idle pass. The IsEmpty check skips TryDequeue when nothing is waiting. An exception
        /// from a job is logged and does not stop later jobs.
        /// </summary>
        static void TakeOneRequest(object sender, EventArgs e)
        {
            if (!s_jobQueue.IsEmpty && s_jobQueue.TryDequeue(out RemoteExecRequest job))
            {
                try
                {
                    switch (job)
                    {
                        case ScriptExecRequest script:
                            ExecScriptRequest(script);
                            break;
                        case RemoteExecRequest exec:
                            ExecRequest(exec);
                            break;
                    }
                }
                catch(Exception xcp)
                {
                    RhinoCode.Logger.Error($"RhinoCode server execute job error: {xcp}");
                }
            }
        }

        static void ExecScriptRequest(ScriptExecRequest script)
        {
            // Both standard output and standard error go to the command line through RhinoAppIO,
            // with caching turned off.
            RhinoCode.Logger.Info($"RhinoCode server running script at {script.Location}");
            var execConfig = new ExecConfigs() {
                AllowCaching = false,
                StandardOutput = new RhinoCodeCommand.RhinoAppIO(),
                StandardError = new RhinoCodeCommand.RhinoAppIO()
            };

            RhinoCode.RunScript(script.Location, execConfig);
        }

        static void ExecRequest(RemoteExecRequest exec)
        {
            RhinoCode.Logger.Info($"RhinoCode server processing request: {exec}");
        }

        /// <summary>
        /// Collects the ids of running processes whose name starts with this process's name, and
        /// passes each listed pipe whose id is not among them to PurgePipe. For example, a pipe
        /// ending in "_4242" is passed on when no such process 4242 is running.
        /// </summary>
        static void PurgeUnusedPipes()
        {
            var thisProcess = Process.GetCurrentProcess();
            var runningProcessIds = Process.GetProcesses()
                .Where(p => p.ProcessName.StartsWith(thisProcess.ProcessName))
                .Select(p => p.Id)
                .ToHashSet();

            foreach (var pipeInfo in RCPPipeInfo.GetPipes())
            {
                if (!runningProcessIds.Contains(pipeInfo.ProcessId))
                {
                    Logger?.Info($"Purged pipe at {pipeInfo.Location}");
                    PurgePipe(pipeInfo);
                }
            }
        }

        static void PurgePipe(RCPPipeInfo pipeInfo)
        {
        }
    }
}
