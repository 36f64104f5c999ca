// Stand-in for the code editor control's text-change event data: the changes, each a range
// (1-based start and end character and line), the replaced length and the new text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ed.Eto
{
  public class ContentChangedEventArgs : EventArgs
  {
    public ContentChangedEventArgs(IEnumerable<(int, int, int, int, int, string)> changes)
    {
      Changes = changes.ToList();
    }

    public IReadOnlyList<(int StartCharacter, int StartLine, int EndCharacter, int EndLine, int RangeLength, string Text)> Changes { get; }
  }
}
