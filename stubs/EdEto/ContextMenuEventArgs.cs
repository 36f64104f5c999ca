// Stand-in for the code editor control's context-menu event data: the selected range (1-based) and
// the point clicked.
using System;

namespace Ed.Eto
{
  public class ContextMenuEventArgs : EventArgs
  {
    public ContextMenuEventArgs(int startLine, int startCharacter, int endLine, int endCharacter, int x, int y)
    {
      StartLine = startLine;
      StartCharacter = startCharacter;
      EndLine = endLine;
      EndCharacter = endCharacter;
      X = x;
      Y = y;
    }

    public int StartLine { get; }
    public int StartCharacter { get; }
    public int EndLine { get; }
    public int EndCharacter { get; }
    public int X { get; }
    public int Y { get; }
  }
}
