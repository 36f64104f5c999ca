/*
 * Defines the diagnostics the CPython runtime reports: pip install failures, lint findings parsed
 * from linter output, runtime initialization states and run errors located from a regex match.
 * Each sets an id, a severity and a message, and where possible a file target with a position.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCPython;

/// <summary>
/// Provides a diagnostic warning or error to show to the user.
/// </summary>
internal class PIPInstallError : Diagnostic
{
  public PIPInstallError(List<string> pkgSpecs, string? script, Exception exception) : base(
    "PIP001",
    DiagnosticSeverity.Error,
    $"Error pip installing requirements: {string.Join(",", pkgSpecs)} | {exception.Message}",
    new DiagnosticTarget(script, 0, 0)) { }
}

internal class LintDiagnostic : Diagnostic
{
  public static Regex Matcher { get; } = new (@"(?<file>.+?):(?<line>\d+?):(?<column>\d+?):\s+(?<code>.+?):?\s+(?<message>.+)");

  private LintDiagnostic(string code, string message) : base(string.Empty, DiagnosticSeverity.Error, string.Empty)
  {
    Id = code;

    // Severity comes from the code's first letter: E is an error, W or C a warning, and anything
    // else is info. So E225 is an error and C0301 a warning.
    Severity = DiagnosticSeverity.Info;
    if (Id.StartsWith("E"))
      Severity = DiagnosticSeverity.Error;
    else if (Id.StartsWith("W") || Id.StartsWith("C"))
      Severity = DiagnosticSeverity.Warning;

    Message = message;
  }

  public LintDiagnostic(string file, int line, int column, string code, string message) : this(code, message)
  {
    Target = new DiagnosticTarget(file, new DiagnosticLocation(line, column));
  }

  public LintDiagnostic(Match match, string script) : this(match.Groups["code"].Value, match.Groups["message"].Value.Trim())
  {
    try
    {
      // If the line or column is not a number, int.Parse throws and the diagnostic is kept without
      // a target.
      Target = new DiagnosticTarget(
        match.Groups["file"].Value ?? script,
        new DiagnosticLocation(int.Parse(match.Groups["line"].Value),
        int.Parse(match.Groups["column"].Value)));
    }
    catch { }
  }
}

internal class RuntimeInitError : Diagnostic
{
  public RuntimeInitError() : base("CPY001", DiagnosticSeverity.Error, "CPython runtime failed to initialize") { }
}

internal class RuntimeNotReadyError : Diagnostic
{
  public RuntimeNotReadyError() : base("CPY002", DiagnosticSeverity.Error, "CPython environment is not ready yet. Try running the script again in a few seconds") { }
}

internal class RuntimeInitCancelledError : Diagnostic
{
  public RuntimeInitCancelledError() : base("CPY003", DiagnosticSeverity.Error, "Initialization of CPython environment is cancelled") { }
}

/// <summary>
/// Provides a diagnostic warning or error to show to the user.
/// </summary>
internal class RunError : Diagnostic
{
  public RunError(Match m, string message) : base(string.Empty, DiagnosticSeverity.Error, string.Empty)
  {
    Id = "CPY010";
    Severity = DiagnosticSeverity.Error;
    Message = message;
    var file = m.Groups["path"].Value;
    try
    {
      var line = int.Parse(m.Groups["line"].Value);
      Target = new DiagnosticTarget(file, line, 0);
    }
    catch
    {
      Target = new DiagnosticTarget(file, 0, 0);
    }
  }
}
