/*
 * Exception subclass with no members of its own; its four constructors pass straight to Exception,
 * including the serialization constructor that Serializable exceptions need.
 */
using System;
using System.Runtime.Serialization;

namespace RhinoCPython
{
  [Serializable]
  internal class RuntimeNotReadyException : Exception
  {
    public RuntimeNotReadyException()
    {
    }

    public RuntimeNotReadyException(string message) : base(message)
    {
    }

    public RuntimeNotReadyException(string message, Exception inner) : base(message, inner)
    {
    }

    protected RuntimeNotReadyException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
