/*
 * Immutable result of a finished child process: its exit code and the full captured stdout and
 * stderr text.
 */
namespace RhinoCPython
{
  internal class ProcessResult
  {
    public int ExitCode { get; }
    public string StandardOutput { get; }
    public string StandardError { get; }

    public ProcessResult(int exitCode, string output, string error)
    {
      this.ExitCode = exitCode;
      this.StandardOutput = output;
      this.StandardError = error;
    }
  }
}
