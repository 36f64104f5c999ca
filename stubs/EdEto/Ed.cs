// Stand-in for the code editor control: an Eto panel that holds the editor's text, settings,
// cursor and diagnostics, and raises its events when its own members change them. The real control
// hosts a browser-based editor, which cannot open here (no Eto platform), so nothing is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Eto.Forms;

namespace Ed.Eto
{
  public class Ed : Panel
  {
    readonly int _tabSize;
    readonly List<(string, DiagnosticSeverity, int, int, int, int)> _diagnostics = new List<(string, DiagnosticSeverity, int, int, int, int)>();
    string _text;
    int _cursorLine = 1;
    int _cursorColumn = 1;

    /// <summary>
    /// Only the text and the tab size are kept: the language, the completion callback and the
    /// other options configure the real editor's view, which the stand-in does not have.
    /// </summary>
    public Ed(string languageId, string text, bool option1, int tabSize, bool option2,
              Func<string, int, char, Task<List<string>>> getCompletions, object option3, bool option4, string option5)
    {
      _text = text ?? "";
      _tabSize = tabSize;
    }

    /// <summary>
    /// Raised once, when the control has loaded and the editor is ready to take text.
    /// </summary>
    public event EventHandler EditorHasBeenInitialized;
    public event EventHandler<ContentChangedEventArgs> ContentChanged;
    public new event EventHandler<ContextMenuEventArgs> ContextMenu;

    public bool EditorIsInitialized { get; private set; }

    /// <summary>
    /// The platform handler of the editor, which the Windows UI layer registers; nothing calls a
    /// member of it.
    /// </summary>
    public new interface IHandler
    {
    }

    public BuiltInTheme Theme { get; set; }
    public string FontFamily { get; set; }
    public short FontSize { get; set; }
    public bool WhitespaceVisible { get; set; }
    public bool MinimapEnabled { get; set; }
    public bool InsertSpaces { get; set; }

    /// <summary>
    /// Setting a different text raises ContentChanged with one change that replaces the whole old
    /// text (1-based positions).
    /// </summary>
    public string Text
    {
      get => _text;
      set
      {
        string old = _text;
        _text = value ?? "";
        if (old != _text)
        {
          var (endLine, endCharacter) = Position(old, old.Length);
          ContentChanged?.Invoke(this, new ContentChangedEventArgs(new[] { (1, 1, endCharacter, endLine, old.Length, _text) }));
        }
      }
    }

    public void SetCursorPositionAndRevealLine(int line, int column)
    {
      _cursorLine = line;
      _cursorColumn = column;
    }

    /// <summary>
    /// Searches the text for the pattern as a regular expression; each match gives its group values
    /// and its 1-based start and end. The flags tune the real editor's search and are not used.
    /// </summary>
    public List<(List<string>, int, int, int, int)> FindMatches(string pattern, bool option1, bool option2, bool option3, bool option4)
    {
      var matches = new List<(List<string>, int, int, int, int)>();
      foreach (Match match in Regex.Matches(_text, pattern))
      {
        var (startLine, startChar) = Position(_text, match.Index);
        var (endLine, endChar) = Position(_text, match.Index + match.Length);
        matches.Add((match.Groups.Cast<Group>().Select(g => g.Value).ToList(), startLine, startChar, endLine, endChar));
      }
      return matches;
    }

    /// <summary>
    /// Rewrites each line's leading indentation with spaces or tabs, as InsertSpaces says, a tab
    /// counting as the tab size.
    /// </summary>
    public void NormalizeIndentation()
    {
      var lines = _text.Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        string line = lines[i];
        int n = 0, width = 0;
        for (; n < line.Length && (line[n] == ' ' || line[n] == '\t'); n++)
          width += line[n] == '\t' ? _tabSize - width % _tabSize : 1;
        string indent = InsertSpaces
          ? new string(' ', width)
          : new string('\t', width / _tabSize) + new string(' ', width % _tabSize);
        lines[i] = indent + line.Substring(n);
      }
      Text = string.Join("\n", lines);
    }

    public void ClearDiagnostics()
    {
      _diagnostics.Clear();
    }

    public void AddDiagnostics(IEnumerable<(string, DiagnosticSeverity, int, int, int, int)> diagnostics)
    {
      _diagnostics.AddRange(diagnostics);
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      if (!EditorIsInitialized)
      {
        EditorIsInitialized = true;
        EditorHasBeenInitialized?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// A right click asks for the context menu at the cursor (an empty range) and the click point.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Buttons == MouseButtons.Alternate)
      {
        ContextMenu?.Invoke(this, new ContextMenuEventArgs(_cursorLine, _cursorColumn, _cursorLine, _cursorColumn, (int)e.Location.X, (int)e.Location.Y));
      }
    }

    /// <summary>
    /// The 1-based line and character of an offset in the text.
    /// </summary>
    static (int, int) Position(string text, int offset)
    {
      string before = text.Substring(0, offset);
      return (before.Count(c => c == '\n') + 1, offset - before.LastIndexOf('\n'));
    }
  }
}
