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

    public Encoding OutputEncoding { get; set; } = Encoding.UTF8;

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
          if (IsErrorStream)
          {
            // Bytes are always decoded as UTF-8, whatever OutputEncoding is set to. A multi-byte
            // character split across two writes decodes as replacement characters.
            tty.WriteError(Encoding.UTF8.GetString(buffer, offset, count));
          }
          else
          {
            tty.Write(Encoding.UTF8.GetString(buffer, offset, count));
          }
        }
      }
    }
  }
}
