/*
 * Starts the example Host.exe as a child process, run through mono when not on Windows. The tests
 * type lines into its standard input and collect everything it writes into a buffer guarded by a
 * lock. One test talks to the plug-in's pipe server over PipeLine and then waits for the log lines
 * of the queued script job. The other types RhinoCode options and checks the whole output once the
 * input is closed and the host has exited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

using Xunit;

namespace RhinoCodePlugin.Tests
{
    /// <summary>
    /// The plug-in's jobs, run as a user runs them: the example host in its own process loads
    /// the plug-in, reads typed commands and serves the client's pipe.
    /// </summary>
    public class HostJobTests
    {
        /// <summary>
        /// Owns the host process; Dispose kills it if it is still running, for example after a
        /// failed assertion.
        /// </summary>
        sealed class Host : IDisposable
        {
            readonly Process _process;
            readonly StringBuilder _output = new StringBuilder();

            public Host()
            {
                // The path is relative to the test's output directory.
                string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    "../../../../../examples/Host/bin/Debug/net48/Host.exe"));
                // When not on Windows, the exe is passed to mono as a quoted argument.
                bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                _process = Process.Start(new ProcessStartInfo(windows ? exe : "mono", windows ? "" : "\"" + exe + "\"")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                });
                // Output events arrive on another thread, so appends and the Output getter share
                // one lock.
                _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
                _process.BeginOutputReadLine();
                // The constructor returns only after the server start line, so the pipe exists
                // before a test connects.
                WaitFor("RhinoCode server starting on");
            }

            /// <summary>
            /// The pipe name is the fixed prefix plus the host's process id, which is also what the
            /// status reply reports.
            /// </summary>
            public string PipeName => "rhinocode_remotepipe_" + _process.Id;
            public int Id => _process.Id;

            public string Output { get { lock (_output) return _output.ToString(); } }

            public void Type(string line) => _process.StandardInput.WriteLine(line);

            public void WaitFor(string text)
            {
                // Polls up to 200 times at 100 ms, about 20 seconds; the assert then fails the
                // test if the text never appeared.
                for (int i = 0; i < 200 && !Output.Contains(text); i++)
                    Thread.Sleep(100);
                Assert.Contains(text, Output);
            }

            /// <summary>
            /// Ends the input, which ends the host, and returns all it wrote.
            /// </summary>
            public string Close()
            {
                _process.StandardInput.Close();
                // After the 20-second wait, the output is returned even if the host has not
                // exited; Dispose then kills it.
                _process.WaitForExit(20000);
                return Output;
            }

            public void Dispose()
            {
                if (!_process.HasExited)
                    _process.Kill();
            }
        }

        [Fact]
        public void Host_LoadsPlugIn_ServerAnswersStatusAndRunsScriptOnIdle()
        {
            // The .unknown extension is claimed by no registered language, so the job ends with
            // the "No registered language" message the test expects.
            var script = Path.Combine(Path.GetTempPath(), "rhinocode_test_script.unknown");
            File.WriteAllText(script, "text");
            using (var host = new Host())
            {
                var status = JsonDocument.Parse(PipeLine.Send(host.PipeName, PipeLine.Status)).RootElement;
                Assert.Equal("status", status.GetProperty("$type").GetString());
                Assert.Equal(host.Id, status.GetProperty("processId").GetInt32());
                Assert.Equal(host.PipeName, status.GetProperty("pipeId").GetString());
                // The host's open document reports the title "Untitled".
                Assert.Equal("Untitled", status.GetProperty("activeDoc").GetProperty("title").GetString());

                var response = JsonDocument.Parse(PipeLine.Send(host.PipeName, PipeLine.Script(script))).RootElement;
                Assert.Equal("script", response.GetProperty("$type").GetString());
                // The reply carries only a job id; the script runs later, as the log lines awaited
                // next show.
                Assert.False(string.IsNullOrEmpty(response.GetProperty("jobId").GetString()));

                host.WaitFor($"RhinoCode server running script at {script}");
                host.WaitFor($"No registered language can run \"{script}\"");
                host.Close();
            }
        }

        [Fact]
        public void Host_RhinoCodeOptionsTypedAtCommandLine()
        {
            using (var host = new Host())
            {
                host.Type("-RhinoCode Languages");
                host.Type("");
                host.Type("-RhinoCode Debug");
                host.Type("-RhinoCode Editor");
                host.Type("RhinoCode");
                host.Type("-RhinoCode Logs");
                // All typed lines are checked together once Close has ended the host and gathered
                // its output.
                var output = host.Close();

                Assert.Contains("Select Option ( Run  Debug  Editor  Languages  Logs ):", output);
                Assert.Contains("Registered Languages:", output);
                Assert.Contains("Not yet implemented.", output);
                // no Eto platform here: opening a window reports an error and the host goes on
                var afterLogs = output.Substring(output.LastIndexOf("): Logs"));
                Assert.Contains("failed", afterLogs);
                Assert.Contains("Command: ", afterLogs);
            }
        }
    }
}
