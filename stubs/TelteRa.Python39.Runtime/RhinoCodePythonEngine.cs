// Stand-in for the Python engine assembly that the Python language (RhinoCPython) deploys into its runtime
// folder and loads: it hands on to pythonnet with Debian's libpython3.11 in place of the embedded
// Windows CPython. Only the members that RhinoCPython calls are here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Python.Runtime
{
    public class RhinoCodePythonEngine
    {
        const string PythonLibrary = "libpython3.11.so.1.0";

        // Runs code the way the language asks: sys.path, sys.argv and the builtins set for the
        // run, and sys.stdout/sys.stderr writing to the streams that the running thread set.
        const string Helpers = @"
import builtins, importlib, sys, threading, traceback
from System.Text import Encoding

class NetWriter:
    def __init__(self, stream):
        self._stream = stream
    def write(self, text):
        data = Encoding.UTF8.GetBytes(text)
        self._stream.Write(data, 0, data.Length)
        return len(text)
    def flush(self):
        self._stream.Flush()
    def isatty(self):
        return False

class ThreadWriter:
    def __init__(self, default):
        self._default = default
        self._writers = {}
    def _writer(self):
        return self._writers.get(threading.get_ident(), self._default)
    def set(self, stream):
        self._writers[threading.get_ident()] = NetWriter(stream)
    def clear(self):
        self._writers.pop(threading.get_ident(), None)
    def write(self, text):
        return self._writer().write(text)
    def flush(self):
        self._writer().flush()
    def isatty(self):
        return False

if not isinstance(sys.stdout, ThreadWriter):
    sys.stdout = ThreadWriter(sys.stdout)
    sys.stderr = ThreadWriter(sys.stderr)

def run(name, path, bootstrap, search_paths, extra_builtins, argv, stdout, stderr):
    saved_path, saved_argv = list(sys.path), list(sys.argv)
    # packages may have been installed since the last run
    importlib.invalidate_caches()
    sys.path[:0] = [p for p in search_paths if p not in sys.path]
    sys.argv = list(argv) or [path]
    for key in extra_builtins.Keys:
        setattr(builtins, key, extra_builtins[key])
    if stdout is not None:
        sys.stdout.set(stdout)
    if stderr is not None:
        sys.stderr.set(stderr)
    try:
        with open(path, encoding='utf-8') as f:
            code = compile(f.read(), path, 'exec')
        scope = {'__name__': name, '__file__': path, '__builtins__': builtins}
        if bootstrap:
            exec(bootstrap, scope)
        exec(code, scope)
    finally:
        sys.stdout.flush()
        sys.stdout.clear()
        sys.stderr.clear()
        for key in extra_builtins.Keys:
            if hasattr(builtins, key):
                delattr(builtins, key)
        sys.path[:], sys.argv = saved_path, saved_argv

def frames(tb):
    # innermost first, without the frame of run
    return ''.join(reversed(traceback.format_tb(tb)[1:]))
";

        readonly PyModule _helpers;
        readonly List<string> _searchPaths = new List<string>();
        readonly Dictionary<string, object> _builtins = new Dictionary<string, object>();
        string[] _sysArgs = new string[0];
        Stream _stdout;

        public RhinoCodePythonEngine(string runtimeDir, Version version)
        {
            // The language asks for its Windows runtime folder as an extended-length home; the
            // Python here keeps its own home.
            if (Environment.GetEnvironmentVariable("PYTHONHOME")?.StartsWith(@"\\?\") == true)
                Environment.SetEnvironmentVariable("PYTHONHOME", null);

            if (!PythonEngine.IsInitialized)
            {
                Runtime.PythonDLL = PythonLibrary;
                PythonEngine.Initialize();
                PythonEngine.BeginAllowThreads();
            }

            using (Py.GIL())
            {
                _helpers = PyModule.FromString("_rhinocode_engine", Helpers);
            }
        }

        public void SetSearchPaths(IEnumerable<string> paths) => _searchPaths.AddRange(paths);
        public void ClearSearchPaths() => _searchPaths.Clear();

        public void SetBuiltins(IDictionary<string, object> builtins)
        {
            foreach (var pair in builtins)
                _builtins[pair.Key] = pair.Value;
        }
        public void ClearBuiltins() => _builtins.Clear();

        public void SetSysArgs(IEnumerable<string> args) => _sysArgs = args.ToArray();
        public void ClearSysArgs() => _sysArgs = new string[0];

        /// <summary>
        /// A null stream keeps the process' own. Scripts read no input here.
        /// </summary>
        public void SetStdIO(Stream stdin, Stream stdout) => _stdout = stdout;
        public void ClearStdIO() => _stdout = null;

        /// <summary>
        /// Nothing is cached: the language runs every script with useCache false.
        /// </summary>
        public void ClearCache()
        {
        }

        /// <summary>
        /// Runs the file as module scopeName after the bootstrap code; a Python error is thrown as
        /// a PythonException, and its output and errors go to the stdout stream. A temp file is
        /// deleted after the run.
        /// </summary>
        public void RunScope(string scopeName, string pythonFile, string bootstrapScript, bool tempFile, bool useCache)
        {
            try
            {
                Run(scopeName, pythonFile, bootstrapScript);
            }
            finally
            {
                if (tempFile)
                    File.Delete(pythonFile);
            }
        }

        void Run(string name, string file, string bootstrap)
        {
            using (Py.GIL())
            {
                try
                {
                    _helpers.InvokeMethod("run",
                        name.ToPython(), file.ToPython(), (bootstrap ?? string.Empty).ToPython(),
                        new PyList(_searchPaths.Select(p => p.ToPython()).ToArray()), _builtins.ToPython(),
                        new PyList(_sysArgs.Select(a => a.ToPython()).ToArray()),
                        ToPython(_stdout), ToPython(_stdout));
                }
                catch (PythonException error) when (error.Traceback != null)
                {
                    throw new ScriptError(error.Message, _helpers.InvokeMethod("frames", error.Traceback).As<string>());
                }
            }
        }

        /// <summary>
        /// An error of the code run: its stack trace is the code's Python frames.
        /// </summary>
        public sealed class ScriptError : Exception
        {
            readonly string _frames;

            public ScriptError(string message, string frames) : base(message)
            {
                _frames = frames;
            }

            public override string StackTrace => _frames;
        }

        static PyObject ToPython(Stream stream) => stream is null ? PyObject.None : stream.ToPython();

        /// <summary>
        /// Another interpreter for code that runs beside the scripts (the language server): a
        /// Python process of its own, whose output goes to the given streams line by line. It
        /// finds the host's process id in RHINOCODE_HOST_PID. (Code parked in this process'
        /// interpreter for long stalls Mono's garbage collector here.)
        /// </summary>
        public Interpreter NewInterpreter() => new Interpreter();

        public sealed class Interpreter : IDisposable
        {
            const string Runner = "import runpy, sys; runpy.run_path(sys.argv[1], run_name=sys.argv[2])";
            Process _process;

            public void RunScope(string name, string file, Stream stdout = null, Stream stderr = null)
            {
                var startInfo = new ProcessStartInfo("/usr/bin/python3", $"-c \"{Runner}\" \"{file}\" \"{name}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                startInfo.EnvironmentVariables.Remove("PYTHONHOME");
                startInfo.EnvironmentVariables["RHINOCODE_HOST_PID"] = Process.GetCurrentProcess().Id.ToString();
                _process = Process.Start(startInfo);
                _process.OutputDataReceived += (s, e) => Forward(e.Data, stdout);
                _process.ErrorDataReceived += (s, e) => Forward(e.Data, stderr);
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                _process.WaitForExit();
            }

            static void Forward(string line, Stream stream)
            {
                if (line is null || stream is null)
                    return;
                var bytes = Encoding.UTF8.GetBytes(line);
                stream.Write(bytes, 0, bytes.Length);
            }

            public void Dispose()
            {
                if (_process != null && !_process.HasExited)
                    _process.Kill();
            }
        }
    }
}
