using System;
using System.IO;
using System.Text;
using RhinoCodePlugin.Editor.Panels.Consoles.Trays;

namespace RhinoCodePlugin.Editor.Panels.Consoles
{
  /// <summary>
  /// A basic stream-reader used for attaching our terminal tray output to the
  /// Std output and Std error streams.
  /// </summary>
  internal class TerminalIO : Stream
  {
    /// <summary>
    /// A weak reference, so an attached stdout or stderr stream does not keep a closed tray alive.
    /// Writes after the tray is collected are dropped silently.
    /// </summary>
    readonly WeakReference<TerminalTray> _tty;
    readonly object _writeLock = new object();
    Encoding _outputEncoding = Encoding.UTF8;
    // Kept across writes, so a character whose bytes are split between two writes decodes whole.
    Decoder _decoder = Encoding.UTF8.GetDecoder();

    public Encoding OutputEncoding
    {
      get => _outputEncoding;
      set { _outputEncoding = value; _decoder = value.GetDecoder(); }
    }

    internal TerminalIO(TerminalTray tty)
    {
      _tty = new WeakReference<TerminalTray>(tty);
    }

    public bool IsErrorStream { get; set; }

    /// <summary>
    /// Write-only stream. Length, Position, Seek and SetLength all throw, and Read always returns
    /// 0.
    /// </summary>
    public override bool CanRead => false;

    public override bool CanWrite => true;

    public override bool CanSeek => false;

    public override long Length => throw new NotImplementedException();

    public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// There is nothing to flush, because every Write goes straight to the tray.
    /// </summary>
    public override void Flush() { }

    public override int Read(byte[] buffer, int offset, int count) => 0;

    public override void Write(byte[] buffer, int offset, int count)
    {
      if (_tty.TryGetTarget(out TerminalTray tty))
      {
        // The lock serialises writes that arrive on different threads, so chunks reach the tray in
        // call order.
        lock (_writeLock)
        {
          // Bytes are decoded with OutputEncoding; those of a character that is not complete yet
          // wait in the decoder for the next write.
          var chars = new char[_decoder.GetCharCount(buffer, offset, count)];
          _decoder.GetChars(buffer, offset, count, chars, 0);
          if (IsErrorStream)
          {
            tty.WriteError(new string(chars));
          }
          else
          {
            tty.Write(new string(chars));
          }
        }
      }
    }
  }
}
