/*
 * Runs the built rhinocode.exe as its own process with the given arguments and returns its
 * standard output after it exits. Running instances are faked with TestPipeServer, given a reply
 * function for each request line, and the tests read the requests it received from its Requests
 * list. The tests cover usage and help text, the version, listing as a table, as JSON and
 * verbosely, sending a script with and without a named instance, and the cmd notice.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

using Xunit;

namespace RhinoCodePluginCLI.Tests
{
    /// <summary>
    /// The client's jobs, run as a user runs them: the built rhinocode.exe in its own process.
    /// </summary>
    public class CliJobTests
    {
        /// <summary>
        /// Standard output is read to the end before WaitForExit, so a full output pipe can't stall
        /// the child.
        /// </summary>
        static string Run(params string[] args)
        {
            // the exe where it was built, beside its config with the binding redirects
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../RhinoCodePluginCLI/bin/Debug/net48/rhinocode.exe"));
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // Arguments are joined with spaces without quoting, so none of them may contain a
            // space.
            var info = new ProcessStartInfo(windows ? exe : "mono", (windows ? "" : "\"" + exe + "\" ") + string.Join(" ", args))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void UsageWithoutOrWithUnknownCommand_CommandUsageWithHelp()
        {
            // With no command or an unknown one, the general usage is printed; --help after a
            // command prints that command's usage.
            Assert.Contains("Usage:  rhinocode [OPTIONS] COMMAND", Run());
            Assert.Contains("Usage:  rhinocode [OPTIONS] COMMAND", Run("bogus"));
            Assert.Contains("Usage:  rhinocode [OPTIONS] list", Run("list", "--help"));
            Assert.Contains("Usage:  rhinocode [OPTIONS] script PATH", Run("script", "--help"));
            Assert.Contains("Usage:  rhinocode [OPTIONS] cmd", Run("cmd", "--help"));
        }

        [Fact]
        public void Version_PrintsAssemblyVersion()
        {
            var version = typeof(RCRPipeCLI).Assembly.GetName().Version;
            // Only the major, minor and build parts of the version are printed.
            Assert.Equal($"{version.Major}.{version.Minor}.{version.Build}", Run("--version").Trim());
        }

        [Fact]
        public void List_ShowsEachAnsweringInstance()
        {
            string table, json, verbose;
            using (new TestPipeServer(TestPipeServer.Status, 3))
            {
                table = Run("list");
                json = Run("list", "-j");
                verbose = Run("list", "-v");
            }

            var lines = table.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The table has a header line and one row for the single fake instance, giving its
            // pid, name, document title and path.
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\s+PID ID\s+DOC\s+PATH", lines[0]);
            Assert.Matches($@"^\s+{TestPipeServer.Pid} {TestPipeServer.Name}\s+Doc1\s+/tmp/Doc1.3dm", lines[1]);

            // With -j, the list is printed as a JSON array of status objects.
            var instance = JsonDocument.Parse(json).RootElement[0];
            Assert.Equal(TestPipeServer.Pid, instance.GetProperty("processId").GetInt32());
            Assert.Equal("Doc1", instance.GetProperty("activeDoc").GetProperty("title").GetString());

            // With -v, trace lines about the pipe found and the response come before the result.
            Assert.Contains("[rhinocode] Found pipe at ", verbose);
            Assert.Contains("Response => ", verbose);
        }

        [Fact]
        public void Script_SendsPathToFirstInstanceAndLogsItsJobId()
        {
            using (var server = new TestPipeServer(TestPipeServer.StatusOrScript, 2))
            {
                Assert.Contains("Script exec submittted with id -> job-from-server", Run("-v", "script", "/tmp/hello.cs"));
                server.Dispose();
                // The script path arrives in the second request, after the status request that
                // chose the instance.
                Assert.Contains("\"location\":\"/tmp/hello.cs\"", server.Requests[1]);
            }
        }

        [Theory]
        [InlineData("--rhino")]
        [InlineData("-r")]
        public void Script_WithRhinoIdSkipsTheStatusRequest(string option)
        {
            // a status request gets no reply, so only the named instance can take the script
            using (var server = new TestPipeServer(line => line.Contains("\"script\"") ? TestPipeServer.StatusOrScript(line) : null, 1))
            {
                Assert.Contains("job-from-server", Run("-v", "script", "/tmp/hello.cs", option, TestPipeServer.Name));
                server.Dispose();
                // With an instance named, the server receives only the script request.
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public void Script_WithoutInstance_Critical()
        {
            // No fake server runs here, so no instance answers and the output starts with
            // "Critical".
            string output = Run("script", "/tmp/hello.cs");
            Assert.StartsWith("Critical", output);
            Assert.Contains("no running instance of Rhino detected", output);
        }

        [Fact]
        public void Cmd_PrintsNotice()
        {
            Assert.Equal("This command is not implemented yet", Run("cmd", "Line").Trim());
        }
    }
}
