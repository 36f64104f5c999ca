/*
 * Runs a CPython script on the runtime's engine. Each Execute call sets search paths, builtins,
 * sys.argv and the standard streams, then runs the file as __main__. A finally block clears all of
 * that, so one run's settings never carry into the next. Unsaved code is staged to a temporary
 * file first. Failures go to the error stream and, when a traceback frame names the script itself,
 * become a diagnostic.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.CSharp.RuntimeBinder;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace RhinoCPython
{
  class CPythonExec<TCode> : Executor<TCode>
    where TCode : CPythonCode
  {
    private readonly CPythonRuntime _runtime;

    public override TraceFunctionDelegate TraceFunction { get; set; }

    static readonly Regex s_msgParser =
      new Regex(@"File\s""(?<path>.+)"",\sline\s(?<line>\d+?),\sin\s(?<module>.+)");

    public CPythonExec(CPythonRuntime runtime)
    {
      _runtime = runtime;
    }

    static readonly string s_bootstrap = "\r\nimport clr\r\nclr.AddReference('System')\r\nclr.AddReference('RhinoCommon')\r\n";

    public override bool Execute(ExecConfigs configs, TCode code)
    {
      RhinoCode.Logger.Info($"Setting up cpy runtime: {_runtime.Engine}");

      bool deleteWhenDone = false;
      string path = code.Storage?.Uri;

      // Code with no storage location is staged to a file, and deleteWhenDone is passed to
      // RunScope as tempFile.
      if (string.IsNullOrEmpty(path))
      {
        code.Stage();
        path = code.StageStorage.FilePath;
        deleteWhenDone = true;
      }

      // Order: caller paths, the script's folder, the runtime script paths, then the environment
      // location.
      List<string> searchPaths = new List<string>();
      searchPaths.AddRange(configs.SearchPaths);
      searchPaths.Add(Path.GetDirectoryName(path));

      foreach (var scriptPath in _runtime.ScriptPaths)
        searchPaths.Add(scriptPath);

      searchPaths.Add(code.Environ.Location);

      _runtime.Engine.SetSearchPaths(searchPaths);

      Dictionary<string, dynamic> builtins = new Dictionary<string, dynamic>
      {
        {"__rhinodoc__", RhinoDoc.ActiveDoc}
      };

      _runtime.Engine.SetBuiltins(builtins);

      _runtime.Engine.SetSysArgs(new[] { path });
      _runtime.Engine.SetStdIO(configs.StandardInput, configs.StandardOutput);

      try
      {
        RhinoCode.Logger.Info("CPython running " + path);

        _runtime.Engine.RunScope(scopeName: "__main__",
                                 pythonFile: path,
                                 bootstrapScript: s_bootstrap,
                                 tempFile: deleteWhenDone,
                                 useCache: false);

        return true;
      }
      catch (Exception ex)
      {
        StreamWriter writer = new StreamWriter(configs.StandardError ?? Console.OpenStandardError());
        Exception innerException = ex.InnerException ?? ex;
        var report = $"{innerException.Message}\n{innerException.StackTrace}";
        writer.WriteLine(report);
        writer.Flush();
        // The innermost frame of the script, listed first, is where its error is.
        var frame = s_msgParser.Matches(report).Cast<Match>().FirstOrDefault(m => m.Groups["path"].Value == path);
        // Diagnostics are replaced only when a frame names the script; otherwise they stay as they
        // were.
        if (frame != null)
          code.Diagnostics = new List<Rhino.Runtime.Code.Diagnostics.Diagnostic> { new RunError(frame, innerException.Message) };
        return false;
      }
      finally
      {
        _runtime.Engine.ClearSearchPaths();
        _runtime.Engine.ClearBuiltins();
        _runtime.Engine.ClearSysArgs();
        _runtime.Engine.ClearStdIO();
      }
    }

    /// <summary>
    /// Only clears the engine cache, and reports success even when there is no engine.
    /// </summary>
    public override bool Restart()
    {
      if (_runtime.Engine != null)
        _runtime.Engine.ClearCache();

      return true;
    }
  }
}
