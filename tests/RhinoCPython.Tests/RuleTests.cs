/*
 * Tests of the rules the Python jobs depend on: parsing requirement comments and package specs,
 * turning tracebacks and lint lines into diagnostics, writing stubs, reading a child process's
 * pipes, and how the language server copes with stopping and with malformed requests. Each test
 * first touches the Python helper, so the runtime is deployed and ready before any assertion. The
 * StubSample types at the end exist only as input for the stub test.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Environments;

using RhinoCPython.Packages;

using Xunit;

namespace RhinoCPython.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void RequirementLines_ParsedIntoSpecs_BlankAndUnspacedSkipped()
        {
            // Entries come from "# r:" and "#requirements:" lines, with empty items from ",," or a
            // trailing comma dropped. "#r:skipped", which has no space after the colon, and a
            // requirement after code on the same line are both ignored.
            var code = (CPythonCode)Python.CreateCode("# r: numpy, keras>=2.6.0,, \n#requirements: pytoml==0.10.2, black==21.8b0\n#r:skipped\nimport numpy # r: also_skipped\n");
            var specs = Python.Language.Environs.Default.QueryPackageSpecs(code).Select(s => (s.ToString(), s.HasVersion));
            // HasVersion is true only where the spec carries a version operator.
            Assert.Equal(new[] { ("numpy", false), ("keras>=2.6.0", true), ("pytoml==0.10.2", true), ("black==21.8b0", true) }, specs);
        }

        [Fact]
        public void ModuleSpecs_GiveIdVersionAndArchitecture_FromOverrideElseWheels()
        {
            var black = new ModulePyPI("black==21.8b0", new[] { "black-21.8b0-py3-none-any.whl", "regex-2021.8.28-cp39-cp39-win_amd64.whl" });
            // The id and version come from the spec string and the resource key is the first
            // wheel. The architecture is X64 because the test expects the win_amd64 dependency
            // wheel to decide it.
            Assert.Equal(("black", "21.8b0", "black", CPythonPackageArch.X64, "black-21.8b0-py3-none-any.whl"), (black.Id, black.Version.ToString(), black.InstallName, black.Architecture, black.ResourceKey));
            // Release keeps the numeric part of "21.8b0" as 21.8 and drops the pre-release tag.
            Assert.Equal(new Version(21, 8), black.Version.Release);

            // With architecture passed as Any, the wheels no longer decide it; with the last
            // argument true, the wheels after the first are listed as required.
            var pylint = new ModulePyPI("pylint==2.10.2", new[] { "pylint-2.10.2-py3-none-any.whl", "lazy_object_proxy-1.6.0-cp39-cp39-win_amd64.whl" }, CPythonPackageArch.Any, true);
            Assert.Equal(CPythonPackageArch.Any, pylint.Architecture);
            Assert.Equal(new[] { "lazy_object_proxy-1.6.0-cp39-cp39-win_amd64.whl" }, pylint.RequiredResourceKeys);

            // The second string overrides the install name while the id stays "pywin32".
            var pywin32 = new ModulePyPI("pywin32==302", "pywin32_system32", new[] { "pywin32-302-cp39-cp39-win_amd64.whl" });
            Assert.Equal(("pywin32", "pywin32_system32", "302", CPythonPackageArch.X64), (pywin32.Id, pywin32.InstallName, pywin32.Version.ToString(), pywin32.Architecture));
            // A py2.py3-none-any wheel alone gives Any.
            Assert.Equal(CPythonPackageArch.Any, new ModulePyPI("toml==0.10.2", new[] { "toml-0.10.2-py2.py3-none-any.whl" }).Architecture);
            // A version with no numbers cannot be parsed.
            Assert.Throws<FormatException>(() => new PackageVersion("dev"));
        }

        [Fact]
        public void Traceback_InnermostScriptFrameBecomesRunError_LintLinesBecomeDiagnostics()
        {
            var output = Python.RunFile("import json\n\njson.loads('{')\n", out _, out var path);
            Assert.Contains("json/decoder.py", output);
            Assert.Contains($"{path}(3,0): Error CPY010: Expecting property name", Rhino.Runtime.Code.RhinoCode.Logger.Read());

            // The matcher reads pylint-style lines in the form path:line:column: id: message.
            var lint = LintDiagnostic.Matcher.Match("/tmp/x.py:12:5: W0612: Unused variable 'y' (unused-variable)");
            var diagnostic = new LintDiagnostic(lint, "/tmp/x.py");
            // An id starting with W maps to Warning, and the line and column are kept as printed.
            Assert.Equal(("W0612", Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity.Warning, 12, 5), (diagnostic.Id, diagnostic.Severity, diagnostic.Target.Location.LineNumber, diagnostic.Target.Location.ColumnNumber));
            // The constructor from parts maps E999 to Error.
            Assert.Equal(Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity.Error, new LintDiagnostic("x.py", 1, 1, "E999", "syntax").Severity);
        }

        [Fact]
        public void Stubs_PackagePerNamespace_ClassPerType_PythonNamesAndKeywordsKept()
        {
            var root = Python.TempFolder();
            // Stubs for this test assembly are written to a temporary root, one folder per
            // namespace segment.
            new StubsTree(typeof(StubSample.Sample).Assembly).BuildStubs(root);
            Assert.True(File.Exists(Path.Combine(root, "RhinoCPython", "Tests", "__init__.pyi")));
            // The expected text shows the Python keyword None renamed None_, parameter from
            // renamed from_, the ref int[] parameter written as int, @staticmethod on static
            // methods, self on instance ones, void as None, and return types as quoted full names.
            Assert.Equal("class Kind:\n    None_: Kind\n    Some: Kind\n\n" +
                "class Sample:\n    Count: int\n    @staticmethod\n    def Make(from_: str, values: int) -> \"RhinoCPython.Tests.StubSample.Sample\": ...\n    def Clear(self) -> None: ...\n\n",
                File.ReadAllText(Path.Combine(root, "RhinoCPython", "Tests", "StubSample", "__init__.pyi")));
        }

        [Fact]
        public async Task Process_FillingItsErrorPipeBeforeItsOutputEnds_StillReturns()
        {
            // The child writes 300000 characters to standard error before printing done. The run
            // can finish only if error is read while the child still runs, since a full error pipe
            // would block the child before it prints.
            var run = Task.Run(() => ((CPython39)Python.Language).Runtime.RunPython("-c \"import sys; sys.stderr.write('e' * 300000); print('done')\"", CancellationToken.None));
            // The 60-second delay bounds the wait; the test passes only if the run is the task
            // that finished first.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(60000)));
            Assert.Equal(("done", 300000), (run.Result.StandardOutput.Trim(), run.Result.StandardError.Length));
        }

        [Fact]
        public async Task LanguageServer_Stopped_RequestAnswersNothingInsteadOfWaiting()
        {
            var support = (CPythonPipeServer<CPythonCode>)Python.Language.EditorSupport;
            var code = (CPythonCode)Python.CreateCode("import os\nos.pa");
            Assert.True(await support.EndServerAsync());
            // After the server ends, completion must answer within 30 seconds and give nothing.
            var stopped = Task.Run(() => support.Complete(code, code.Text.ToString().Length));
            Assert.Same(stopped, await Task.WhenAny(stopped, Task.Delay(30000)));
            Assert.Empty(stopped.Result);
            await support.BeginServerAsync();
            // Restarts the server and polls until completion returns an item again, so later tests
            // find a working server.
            Python.WaitFor(() => support.Complete(code, code.Text.ToString().Length).FirstOrDefault());
        }

        [Fact]
        public void LanguageServer_AnswersBrokenRequestWithErrorAndKeepsServing()
        {
            // Connects to the server's pipe, whose name ends in this process's id, writes the raw
            // request and reads until the server closes the pipe.
            string Ask(string request)
            {
                using (var pipe = new NamedPipeClientStream(".", $"rhinocode_pyminilsp_{System.Diagnostics.Process.GetCurrentProcess().Id}", PipeDirection.InOut))
                {
                    pipe.Connect(10000);
                    var bytes = Encoding.UTF8.GetBytes(request);
                    pipe.Write(bytes, 0, bytes.Length);
                    return new StreamReader(pipe).ReadToEnd();
                }
            }

            // A request is a "POST /path" line, a JSON body and a blank line; each error reply
            // names the Python exception type.
            Assert.Equal("{\"error\": \"ValueError: unknown request: POST /nothing\"}", Ask("POST /nothing\n{}\n\n"));
            Assert.StartsWith("{\"error\": \"JSONDecodeError: ", Ask("POST /diagnose\n{not json\n\n"));
            Assert.StartsWith("{\"error\": \"KeyError: ", Ask("POST /format\n{}\n\n"));
            var code = Python.CreateCode("x = 1\n");
            // A normal diagnose after the broken requests still answers, and finds nothing in "x =
            // 1".
            Assert.Empty(Python.Language.EditorSupport.Diagnose(code, new Rhino.Runtime.Code.Editing.EditorDiagnoseOptions()));
        }
    }
}

namespace RhinoCPython.Tests.StubSample
{
    /// <summary>
    /// The member None checks the keyword renaming in the stubs.
    /// </summary>
    public enum Kind { None, Some }

    public class Sample
    {
        public int Count { get; set; }
        /// <summary>
        /// Only the signature matters here: the from parameter and the ref array are what the stub
        /// writer must rename and map.
        /// </summary>
        public static Sample Make(string from, ref int[] values) => null;
        public void Clear() { }
    }
}
