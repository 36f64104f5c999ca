/*
 * Defines the outcome of install steps: a Failure carries a message and an optional exception, and
 * a Success carries a message and optional entries, such as extracted file paths.
 */
using System;

namespace RhinoCPython.Packages
{
  internal abstract class Result
  {
    public string Message { get; protected set; }

    protected Result() { }
  }

  internal class Failure : Result
  {
    public Exception ErrorException { get; }
    public Failure(string errMsg, Exception exception = null)
    {
      Message = errMsg;
      ErrorException = exception;
    }
  }

  internal class Success : Result
  {
    public string[] Entries { get; }
    public Success(string successMsg, string[] entries = null)
    {
      Message = successMsg;
      Entries = entries;
    }
  }
}
