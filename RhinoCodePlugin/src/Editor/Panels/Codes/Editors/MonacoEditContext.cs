/*
 * Wraps a Monaco-based Ed control as the editor for one Code object, keeping text and diagnostics
 * in sync with it. The control is created empty, and once it reports it is initialized, Proceed
 * sets a reset event, loads the code's text and attaches the sync handlers. The text, goto, find,
 * theme, font, whitespace and minimap methods await Yield, which waits for that event on a pool
 * thread, then apply their change on the UI thread through Application.Instance.Invoke. Edits move
 * in both directions, and each direction unhooks the other's handler while it writes so changes
 * don't echo back. DisposeControl also waits for initialization before it disposes the control.
 */
using Ed.Eto;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using Rhino.FileIO;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RhinoCodePlugin.Editor.Panels.Codes.Editors
{
  class MonacoEditContext : EditContext<Ed.Eto.Ed>
  {
    public override event EventHandler<EditorContextMenuEventArgs> ContextMenu;

    public MonacoEditContext(string langId, Rhino.Runtime.Code.Code code, IEditorSupport support, EditorOptions options) : base(code, support, options)
    {
      // Starts with empty text; the code's text is loaded only after the control reports it is
      // initialized. getCodeCompletion is passed in as the completion callback.
      base.Control = new Ed.Eto.Ed(langId, "", true, 4, false, getCodeCompletion, null, true, "");
      base.Control.EditorHasBeenInitialized += (s, e) =>
      {
        RhinoCode.Logger.Info($"Init monaco for {code.Title}");
        // The initialization event can fire after the context has been disposed, so nothing is
        // hooked up in that case.
        if (ControlIsNotDisposed)
        {
          // Signals readiness first, which releases any pending Yield callers. The text is then
          // set before ContentChanged is attached, so the initial load is not sent back to Code as
          // a patch.
          Proceed();
          base.Control.Text = (string)base.Code.Text;
          base.Control.ContentChanged += OnControlTextChanged;
          base.Control.ContextMenu += OnControlContextMenu;
          base.Code.Text.TextChanged += OnCodeTextChanged;

          UpdateDiagnostics();
          base.Code.DiagnosticsSet += OnCodeDiagnosticsSet;
        }
      };
    }

    #region Flags
    /// <summary>
    /// A manual reset event stays signaled once set, so every Yield after initialization returns at
    /// once.
    /// </summary>
    readonly ManualResetEvent _isInitd = new ManualResetEvent(false);

    /// <summary>
    /// Blocks a pool thread instead of the UI thread, which must stay free for the control to
    /// finish initializing.
    /// </summary>
    private Task Yield() =>
      Task.Run(() =>
      {
        _isInitd.WaitOne();
      });

    public void Proceed()
    {
      _isInitd.Set();
    }
    #endregion

    bool ControlIsNotDisposed => Control is not null && !Control.IsDisposed;

    #region Text
    public override async Task SetTextAsync(string text)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        // Detached during the write so the text set here doesn't come back as a patch to Code; it
        // is reattached even when the control has been disposed.
        Control.ContentChanged -= OnControlTextChanged;
        if (ControlIsNotDisposed)
        {
          Control.Text = text;
        }

        Control.ContentChanged += OnControlTextChanged;
      });
      CodeContentChanged();
    }
    #endregion Text

    #region GoTo
    public override async Task GotoAsync(int lineNo, int colNo)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          // Places the cursor at column 0 of lineNo.
          Control.SetCursorPositionAndRevealLine(lineNo, 0);
        }
      });
    }
    #endregion

    #region Find
    public override async Task FindAsync(Regex regex)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          // The regex is passed as its pattern string, and matches are only logged.
          var matches = Control.FindMatches(String.Format("{0}", regex), false, false, true, true);
          foreach (var (vals, startLine, startChar, endLine, endChar) in matches)
          {
            foreach (var val in vals)
            {
              RhinoCode.Logger.Info(val);
            }
          }
        }
      });
    }
    #endregion
    #region Theme

    protected override async Task SetThemeAsync(EditorTheme theme)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          // Any theme other than Dark maps to the light Vs theme.
          Control.Theme = theme == EditorTheme.Dark ? Ed.Eto.BuiltInTheme.VsDark : Ed.Eto.BuiltInTheme.Vs;
        }
      });
    }

    #endregion

    #region Font

    protected override async Task SetFontAsync(EditorFont font)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          Control.FontFamily = font.Family;
          // Convert.ToInt16 throws an OverflowException for sizes outside the range of short.
          Control.FontSize = Convert.ToInt16(font.Size);
        }
      });
    }

    #endregion

    #region White Spaces

    protected override async Task SetWhiteSpacesAsync(bool whitespaces)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          Control.WhitespaceVisible = whitespaces;
        }
      });
    }

    #endregion

    #region Mini Map

    protected override async Task SetMiniMapAsync(bool minimap)
    {
      await Yield();
      Application.Instance.Invoke(() =>
      {
        if (ControlIsNotDisposed)
        {
          Control.MinimapEnabled = minimap;
        }
      });
    }

    #endregion



    #region Format


    public override Task<string> FormatAsync(EditorFormatOptions options)
    {
      EditorFormatOptions indent_spaces = new EditorFormatOptions { IndentWithSpaces = true };
      EditorFormatOptions indent_tabs = new EditorFormatOptions { IndentWithSpaces = false };
      // Only indentation requests are handled here: the control normalizes its own indentation and
      // its current text is returned; other options go to the base formatter.
      if ((options & indent_spaces) == indent_spaces || (options & indent_tabs) == indent_tabs)
      {
        Application.Instance.Invoke(() =>
        {
          Control.InsertSpaces = options.IndentWithSpaces.Value;
          Control.NormalizeIndentation();
        });
        return Task.FromResult(Control.Text);
      }
      return base.FormatAsync(options);
    }
    #endregion

    #region Events Handling

    void OnControlTextChanged(object sender, ContentChangedEventArgs cce)
    {
      // Unhooked so that patching Code does not trigger OnCodeTextChanged and rewrite the
      // control's text.
      base.Code.Text.TextChanged -= OnCodeTextChanged;
      foreach (var (startCharacter, startLine, endCharacter, endLine, rangeLength, text) in cce.Changes)
      {
        base.ControlContentChanged(
          new CodePatch(new CodeRange(startCharacter - 1, startLine - 1, endCharacter - 1, endLine - 1), text));
      }
      base.Code.Text.TextChanged += OnCodeTextChanged;
    }



    void OnControlContextMenu(object sender, ContextMenuEventArgs e)
    {
      // Applies the same 1-based to 0-based shift as text changes; the X and Y coordinates pass
      // through unchanged.
      ContextMenu?.Invoke(this, new EditorContextMenuEventArgs(
        new CodeRange(
          e.StartCharacter - 1,
          e.StartLine - 1,
          e.EndCharacter - 1,
          e.EndLine - 1),
        e.X,
        e.Y));
    }

    async void OnCodeTextChanged(object sender, Rhino.Runtime.Code.Code.CodeEventArgs b)
    {
      // Replaces the whole control text with the code's text rather than applying a patch.
      await SetTextAsync((string)Code.Text);
    }

    async void OnCodeDiagnosticsSet(object sender, Rhino.Runtime.Code.Code.CodeDiagnosticsSetEventArgs b)
    {
      await Yield();
      if (ControlIsNotDisposed)
      {
        Application.Instance.Invoke(() =>
        {
          UpdateDiagnostics();
        });
      }
    }

    void UpdateDiagnostics()
    {
      // Cleared first so the new set replaces the old one instead of adding to it.
      base.Control.ClearDiagnostics();
      base.Control.AddDiagnostics(
        base.Code.Diagnostics
          .Where(d => d.HasTarget)
          .Select(d => (
            d.Message,
            (Ed.Eto.DiagnosticSeverity)d.Severity,
            d.Target.Location.LineNumber,
            d.Target.Location.ColumnNumber,
            d.Target.Location.LineNumber,
            d.Target.Location.ColumnNumber + 3)
          ).ToList());
    }

    Task<List<string>> getCodeCompletion(string _1, int position, char _2)
    {
      // Only the cursor position is used; completion runs on a pool thread and its result is
      // turned into a list.
      return Task.Run(async () =>
      {
        return (await CompleteAsync(position)).ToList();
      });
    }








    #endregion Events Handling

    protected override async void DisposeControl()
    {
      // Handlers are removed first so no sync runs during teardown. Because the method is async
      // void, the caller returns before the control is actually disposed.
      base.Control.ContentChanged -= OnControlTextChanged;
      base.Control.ContextMenu -= OnControlContextMenu;
      base.Code.Text.TextChanged -= OnCodeTextChanged;
      base.Code.DiagnosticsSet -= OnCodeDiagnosticsSet;
      await Task.Run(() =>
      {
        RhinoCode.Logger.Info($"Wait for monaco init on thread: {Thread.CurrentThread.ManagedThreadId}");
        // Blocks without spinning until Proceed() reports initialization; a never-ready editor
        // keeps this worker waiting.
        _isInitd.WaitOne();
        // The dispose call is marshalled back to the UI thread.
        Application.Instance.Invoke(() =>
        {
          base.Control.Dispose();
          RhinoCode.Logger.Info($"Disposed monaco on thread: {Thread.CurrentThread.ManagedThreadId}");
        });
      });
    }

  }
}
