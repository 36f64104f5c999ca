/*
 * Gives the editor lint diagnostics and formatting for CPython code by staging it to a file and
 * running pylint or black as modules of the bundled interpreter through CPythonRuntime.RunPython.
 * Diagnose parses pylint's output lines; Format reads the staged file back after black rewrites
 * it.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RhinoCPython
{
  internal class CPythonSubProcessServer<TCode> : EditorSupport<TCode> where TCode : CPythonCode
  {
    private readonly CPythonRuntime _runtime;
    public CPythonSubProcessServer(CPythonRuntime runtime)
    {
      _runtime = runtime;
    }

    public override IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token)
    {
      var diagnosis = new List<Diagnostic>();
      try
      {
        code.Stage();
        // Only standard output is parsed, lines the matcher rejects are ignored, and the exit code
        // is not checked; on any exception the diagnostics gathered so far are returned.
        var pres = _runtime.RunPython($"-m pylint \"{code.StageStorage.FilePath}\"", token);
        var lines = pres.StandardOutput.Split('\n');
        foreach (var line in lines)
        {
          var m = LintDiagnostic.Matcher.Match(line);
          if (m.Success) diagnosis.Add(new LintDiagnostic(m, code.StageStorage.FilePath));
        }
      }
      catch (Exception exc)
      {
        RhinoCode.Logger.Error($"Error saving cpython code {code.Id} to temp storage {code.StageStorage.FilePath} | {exc.Message}\n{exc.StackTrace}");
      }
      return diagnosis;
    }

    public override EditorSupportCapabilities Capabilities { get; } =
      new EditorSupportCapabilities()
      {
        Diagnostics = true,
        Formatting = true,
      };

    public override string Format(TCode code, EditorFormatOptions opts, CancellationToken token)
    {
      code.Stage();
      // black's result is not checked, so whatever the staged file then holds is returned.
      _runtime.RunPython($"-m black \"{code.StageStorage.FilePath}\"", token);
      return code.ReadStage();
    }
  }
}
