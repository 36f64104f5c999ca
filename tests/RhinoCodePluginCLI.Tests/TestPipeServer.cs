/*
 * Plays a named-pipe server for tests. It listens under a name built from this process id and
 * serves a fixed number of connections on a background task. Each connection gets one request
 * line, which is recorded in Requests, and at most one reply line from the answer function. Status
 * and StatusOrScript are ready-made answers. Dispose belongs after the clients finish, since it
 * waits for the task and releases the listener still pending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoCodePluginCLI.Tests
{
    /// <summary>
    /// A pipe server under this process' pipe name that answers each request line with the
    /// given function; a null answer closes the connection without a reply.
    /// </summary>
    sealed class TestPipeServer : IDisposable
    {
        public static int Pid { get; } = Process.GetCurrentProcess().Id;
        public static string Name { get; } = "rhinocode_remotepipe_" + Pid;

        public List<string> Requests { get; } = new List<string>();
        readonly Task _task;
        NamedPipeServerStream _next;

        public TestPipeServer(Func<string, string> answer, int connections)
        {
            // A listener exists before the constructor returns, so a client can connect at once.
            _next = NewStream();
            _task = Task.Run(() =>
            {
                for (int i = 0; i < connections; i++)
                {
                    var pipe = _next;
                    pipe.WaitForConnection();
                    // The next listener is opened before this request is served, so a client that
                    // connects right after finds one waiting; MaxAllowedServerInstances lets both
                    // instances share the name.
                    _next = NewStream();
                    using (pipe)
                    {
                        var line = new StreamReader(pipe).ReadLine();
                        // The list is locked because the task adds to it on its own thread while
                        // the test may read it.
                        lock (Requests) Requests.Add(line);
                        var reply = answer(line);
                        // continue still leaves the using block, so the pipe is disposed and the
                        // client sees the connection end with no reply.
                        if (reply == null) continue;
                        var writer = new StreamWriter(pipe);
                        writer.WriteLine(reply);
                        writer.Flush();
                    }
                }
            });
        }

        static NamedPipeServerStream NewStream() => new NamedPipeServerStream(Name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);

        public static string Status(string line) =>
            "{\"$type\":\"status\",\"$meta\":{\"version\":\"1.0\"},\"pipeId\":\"" + Name + "\",\"processId\":" + Pid +
            ",\"processName\":\"TestHost\",\"activeDoc\":{\"title\":\"Doc1\",\"location\":\"/tmp/Doc1.3dm\"}}";

        /// <summary>
        /// A request whose text contains the quoted key "script" gets a script reply with a fixed
        /// job id; any other request gets the status reply.
        /// </summary>
        public static string StatusOrScript(string line) =>
            line.Contains("\"script\"") ? "{\"$type\":\"script\",\"$meta\":{\"version\":\"1.0\"},\"jobId\":\"job-from-server\"}" : Status(line);

        public void Dispose()
        {
            // Waits at most ten seconds, so a test whose clients made fewer than the given
            // connections still ends; then the listener opened after the last served connection is
            // disposed.
            _task.Wait(TimeSpan.FromSeconds(10));
            _next.Dispose();
        }
    }
}
