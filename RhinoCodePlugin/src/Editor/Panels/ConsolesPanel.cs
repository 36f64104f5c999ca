using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Controls;
using RhinoCodePlugin.Editor.Panels.Consoles;
using RhinoCodePlugin.Editor.Panels.Consoles.Trays;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Panels
{
  #region ConsolesPanel

  /// <summary>
  /// Provides a Tray environment.
  /// </summary>
  [Style("rhino.runtime.code.editor.panels.consoles")]
  internal class ConsolesPanel : BaseCollapsiblePanel, IStatedControl
  {
    #region Members

    /// <summary>
    /// Class that represents a tab marker.
    /// This can be used to show a color-indicator along a button to signal that the tab is open.
    /// </summary>
    public class TrayMarker : Drawable
    {
      private bool _active;

      /// <summary>
      /// The Button that toggles the tab.
      /// </summary>
      public IconButton Button { get; }

      private Color _markerColor = Colors.Black;

      /// <summary>
      /// Gets or sets the color of the marker highlight.
      /// </summary>
      public Color MarkerColor
      {
        get => _markerColor;
        set
        {
          _markerColor = value;
          Invalidate();
        }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TrayMarker"/> class.
      /// </summary>
      /// <param name="cmd">The command.</param>
      public TrayMarker(BaseCommand cmd)
      {
        Style = "rhino.runtime.code.editor.panels.consoles.titlebar.tabmarker";

        Button = cmd.CreateIconButton(true);
        Content = Button;

        BackgroundColor = Colors.Transparent;
        Paint += UpdateMarker;
      }

      private void UpdateMarker(object sender, PaintEventArgs e)
      {
        if (_active)
          e.Graphics.FillRectangle(_markerColor, 0f, 0f, e.ClipRectangle.Width, 1);
      }

      /// <summary>
      /// Gets or sets the active state of a marker.
      /// This will show or hide the marker color.
      /// </summary>
      public bool Active
      {
        get => _active;
        set
        {
          _active = value;
          Invalidate();
        }
      }
    }

    private class TitleLabel : Label
    {
      public TitleLabel()
      {
        Text = string.Empty;
        VerticalAlignment = VerticalAlignment.Center;
      }
    }

    /// <summary>
    /// Gets the terminal tray.
    /// </summary>
    public TerminalTray Terminal { get; private set; }
    /// <summary>
    /// Gets the error tray.
    /// </summary>
    public ErrorsTray Errors { get; private set; }
    /// <summary>
    /// Gets the warning tray.
    /// </summary>
    public WarningsTray Warnings { get; private set; }
    /// <summary>
    /// Gets the information tray.
    /// </summary>
    public InfoTray Infos { get; private set; }
    /// <summary>
    /// Gets the debugging console.
    /// </summary>
    public DebugConsoleTray DebugConsole { get; private set; }

    /// <summary>
    /// Gets the Title Bar layout.
    /// </summary>
    public TableLayout TitleBar { get; private set; }

    private TrayMarker _termToggle;
    private TrayMarker _errorsToggle;
    private TrayMarker _warningsToggle;
    private TrayMarker _infoToggle;
    private TrayMarker _debugConsoleToggle;

    private TableRow _trayContainer;
    private TableRow _titlebarContainer;
    private TableLayout _titleBarGrip;
    private TableLayout _titleBarMessageContainer;

    private readonly Label _titleBarLanguageId = new TitleLabel
    {
      Style = "rhino.runtime.code.editor.panels.consoles.titlebar.langid",
      ToolTip = "Language of Active Code \"Name @ Version (Id)\"",
    };
    private readonly Label _titleBarMessage = new TitleLabel
    {
      Style = "rhino.runtime.code.editor.panels.consoles.titlebar.message",
    };
    private readonly IconButton _titlebarMessageResolve = new IconButton("ResolveButton.png")
    {
      Small = true,
      ToolTip = "Dismiss Message",
    };

    private readonly Panel _activeTray = new Panel();

    private Color _defaultBarColor;
    private Color _okBarColor;
    private Color _errorBarColor;
    private Color _warningBarColor;
    private Color _infoBarColor;

    private bool _collapsed;
    private bool _debugMode;
    private bool _hasOutput;
    private bool _hasErrors;
    private bool _hasWarnings;
    private bool _hasInfo;
    #endregion
    #region IStatedControl code

    /// <summary>
    /// Every state change starts by dropping any coloured title bar message and restoring the
    /// language label.
    /// </summary>
    void IStatedControl.UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      ClearTitleBarMessage();

      var workspace = RCE.GetWorkspace(rce.Id);
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          TraysEnabled = false;
          break;

        case RCEState.State.Idling:
          ClearOutputs();
          ClearMessages();
          TraysEnabled = false;
          // The workspace title is shown in brackets only when a workspace exists and has a title,
          // e.g. "[Main]"; otherwise the label is emptied.
          if (workspace is { Title: not null })
            _titleBarLanguageId.Text = "[" + workspace.Title + "]";
          else
            _titleBarLanguageId.Text = string.Empty;
          break;

        case RCEState.State.EditingCode:
          TraysEnabled = true;
          ClearMessages();
          var code = state.ActiveCode;
          if (code is not null)
          {
            // With a title this reads "[Main] Python 3"-style text; the pretty name alone is used
            // when there is no titled workspace.
            if (workspace is { Title: not null })
              _titleBarLanguageId.Text = "[" + workspace.Title + "] " + code.Language.Id.PrettyName;
            else
              _titleBarLanguageId.Text = code.Language.Id.PrettyName;

            // Messages were cleared just above, so re-adding every diagnostic of the active code
            // never duplicates entries.
            foreach (var diag in code.Diagnostics)
              AddMessage(code, diag);

            // Terminal errors from a previous run force the terminal open so they are seen when
            // editing resumes.
            if (Terminal.HasError)
            {
              ActiveTray = ConsoleTray.Terminal;
              Collapsed = false;
            }
          }
          else
          {
            if (workspace is { Title: not null })
              _titleBarLanguageId.Text = "[" + workspace.Title + "]";
            else
              _titleBarLanguageId.Text = string.Empty;
          }
          break;

        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
          TraysEnabled = false;
          break;

        // Debugging leaves the trays as they were so output stays reachable while stepping.
        case RCEState.State.DebuggingCode:
          break;

        default:
          break;
      }
    }

    public override void UpdateStyle(RCE rce)
    {
      var style = rce.ActiveStyle;

      // The base style runs first and the title bar values below then override it.
      base.UpdateStyle(rce);

      TitleBar.Padding = new Padding(10, 0);
      TitleBar.Spacing = new Size(5, 0);
      TitleBar.Height = RCEStyle.MinStatusTrayHeight;
      TitleBar.BackgroundColor = style.StatusTrayColor;

      // The default colour is read back after assignment so ClearTitleBarMessage restores the
      // style's status colour.
      _defaultBarColor = TitleBar.BackgroundColor;
      _okBarColor = style.StatusTrayOkColor;
      _errorBarColor = style.StatusTrayErrorColor;
      _warningBarColor = style.StatusTrayWarningColor;
      _infoBarColor = style.StatusTrayInfoColor;
    }
    #endregion
    #region Properties

    /// <summary>
    /// Gets or sets the active tray.
    /// </summary>
    public ConsoleTray ActiveTray
    {
      // Throws if the panel content is not a BaseConsoleTray; InitPanel sets a tray before any
      // read, so the content is never empty after initialisation.
      get => ((BaseConsoleTray)_activeTray.Content).TrayType;
      set
      {
        // Every marker is cleared first so exactly one marker shows as active; a value outside the
        // handled cases leaves the content unchanged but all markers off.
        _termToggle.Active = false;
        _errorsToggle.Active = false;
        _warningsToggle.Active = false;
        _infoToggle.Active = false;
        _debugConsoleToggle.Active = false;

        switch (value)
        {
          case ConsoleTray.Terminal:
            _activeTray.Content = Terminal;
            _termToggle.Active = true;
            break;

          case ConsoleTray.Errors:
            _activeTray.Content = Errors;
            _errorsToggle.Active = true;
            break;

          case ConsoleTray.Warnings:
            _activeTray.Content = Warnings;
            _warningsToggle.Active = true;
            break;

          case ConsoleTray.Information:
            _activeTray.Content = Infos;
            _infoToggle.Active = true;
            break;

          case ConsoleTray.DebugConsole:
            _activeTray.Content = DebugConsole;
            _debugConsoleToggle.Active = true;
            break;
        }
      }
    }
    #endregion
    #region Events

    /// <summary>
    /// Occurs when the collapsed state changed.
    /// </summary>
    public override event EventHandler<PanelCollapseEventArgs> OnToggle;
    #endregion
    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="ConsolesPanel"/> class.
    /// </summary>
    /// <param name="cmds">The commands.</param>
    public ConsolesPanel(RCECommands cmds)
      : base(cmds)
    {

    }
    #endregion
    #region Code

    /// <summary>
    /// Init the panel.
    /// </summary>
    /// <param name="cmds"></param>
    protected override void InitPanel(RCECommands cmds)
    {
      // Trays must exist before the markers, bindings and ActiveTray setter below, which all
      // reference them.
      Terminal = new TerminalTray(cmds) { Visible = true };
      Errors = new ErrorsTray(cmds);
      Warnings = new WarningsTray(cmds);
      Infos = new InfoTray(cmds);
      DebugConsole = new DebugConsoleTray(cmds);

      _termToggle = new TrayMarker(cmds.Find<ToggleTerminalTrayCommand>());
      _errorsToggle = new TrayMarker(cmds.Find<ToggleErrorsTrayCommand>());
      _warningsToggle = new TrayMarker(cmds.Find<ToggleWarningsTrayCommand>());
      _infoToggle = new TrayMarker(cmds.Find<ToggleInfoTrayCommand>());
      _debugConsoleToggle = new TrayMarker(cmds.Find<ToggleDebugTrayCommand>());

      _titleBarGrip = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              null,
              _titleBarLanguageId,
            },
          },
        },
      };
      // The bar colours are only filled in by UpdateStyle, so at this point this is the colour
      // field's default value until the style is applied.
      _titleBarGrip.BackgroundColor = _defaultBarColor;
      _titleBarGrip.MouseEnter += OnTitleBarMouseEnter;
      _titleBarGrip.MouseLeave += OnTitleBarMouseLeave;
      _titleBarGrip.MouseDown += OnTitleBarMouseDown;

      _titlebarMessageResolve.Click += OnTitlebarMessageResolveClick;
      _titleBarMessageContainer = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _titleBarMessage,
              _titlebarMessageResolve,
            },
          },
        },
      };

      TitleBar = new TableLayout
      {
        Style = "rhino.runtime.code.editor.panels.consoles.titlebar",
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _termToggle,
              new TitleLabel
              {
                Style = "rhino.runtime.code.editor.panels.consoles.titlebar.label",
                Text = "│",
              },
              _errorsToggle,
              _warningsToggle,
              _infoToggle,
              _debugConsoleToggle,
              // this control stretches its parent column
              new TableCell { ScaleWidth = true, Control = _titleBarGrip },
              _titleBarMessageContainer,
            },
          },
        },
      };

      // Only the tray row scales, so the title bar keeps its fixed height when the panel is
      // resized.
      _trayContainer = new TableRow
      {
        Cells = { _activeTray },
        ScaleHeight = true,
      };
      _titlebarContainer = new TableRow
      {
        Cells = { TitleBar },
      };

      Content = new TableLayout
      {
        Rows =
        {
          _trayContainer,
          _titlebarContainer,
        },
      };

      // Bindings
      this.Bind(c => c.HasOutput, Terminal, t => t.HasContent);
      // Each binding keeps the toggle highlight in step with whether its tray holds content.
      this.Bind(c => c.HasErrors, Errors, e => e.HasContent);
      this.Bind(c => c.HasWarnings, Warnings, w => w.HasContent);
      this.Bind(c => c.HasInfo, Infos, i => i.HasContent);

      // Sets an initial tray so the ActiveTray getter has a BaseConsoleTray to cast.
      ActiveTray = ConsoleTray.Terminal;
      // The debug console toggle starts hidden until debug mode is turned on.
      DebugMode = false;
    }

    /// <summary>
    /// Clears the title bar.
    /// </summary>
    public void ClearTitleBarMessage()
    {
      // Layout is suspended so the colour and visibility changes apply in a single layout pass.
      SuspendLayout();
      TitleBar.BackgroundColor = _defaultBarColor;
      _titleBarLanguageId.Visible = true;
      _titleBarMessageContainer.Visible = false;
      ResumeLayout();
    }

    /// <summary>
    /// Show a message in the Title bar.
    /// </summary>
    public void ShowTitleBarMessage(string message, ConsoleMessageType type, bool notify = false)
    {
      // An unlisted message type keeps whatever bar colour is current.
      switch (type)
      {
        case ConsoleMessageType.Ok: TitleBar.BackgroundColor = _okBarColor; break;
        case ConsoleMessageType.Error: TitleBar.BackgroundColor = _errorBarColor; break;
        case ConsoleMessageType.Warning: TitleBar.BackgroundColor = _warningBarColor; break;
        case ConsoleMessageType.Information: TitleBar.BackgroundColor = _infoBarColor; break;
      }

      SuspendLayout();
      _titleBarMessage.Text = message;
      _titleBarLanguageId.Visible = false;
      _titleBarMessageContainer.Visible = true;
      // The dismiss button appears only when the caller allows the message to be dismissed.
      _titlebarMessageResolve.Visible = notify;
      ResumeLayout();
    }
    #endregion
    #region Methods

    /// <summary>
    /// Gets or sets a value indicating if the tray is enabled and can get opened.
    /// </summary>
    public bool TraysEnabled
    {
      // The grip's enabled state stands for all trays, since the setter always sets it together
      // with every toggle.
      get => _titleBarGrip.Enabled;
      set
      {
        _termToggle.Enabled = value;
        _errorsToggle.Enabled = value;
        _warningsToggle.Enabled = value;
        _infoToggle.Enabled = value;
        _debugConsoleToggle.Enabled = value;

        _titleBarGrip.Enabled = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is collapsed.
    /// </summary>
    public override bool Collapsed
    {
      get => _collapsed;
      set
      {
        // Repeated assignments with the same value raise no OnToggle event.
        if (value == _collapsed)
          return;

        _collapsed = value;
        // Collapsing hides only the tray content; the title bar stays visible so the panel can be
        // reopened.
        _activeTray.Visible = !_collapsed;

        OnToggle?.Invoke(this, new PanelCollapseEventArgs(_collapsed));
      }
    }

    /// <summary>
    /// Gets or sets if the debugger tray is visible.
    /// </summary>
    public bool DebugMode
    {
      get => _debugMode;
      set
      {
        _debugMode = value;
        _debugConsoleToggle.Visible = _debugMode;
      }
    }

    /// <summary>
    /// Gets a value indicating if the console tray contains any content.
    /// </summary>
    public bool HasContent => HasOutput || HasErrors || HasWarnings || HasInfo;

    /// <summary>
    /// Gets or sets a value indicating if the terminal tray contains output.
    /// </summary>
    public bool HasOutput
    {
      get => _hasOutput;
      set
      {
        _hasOutput = value;
        _termToggle.Button.Highlighted = _hasOutput;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if the error tray contains an error.
    /// </summary>
    public bool HasErrors
    {
      get => _hasErrors;
      set
      {
        _hasErrors = value;
        _errorsToggle.Button.Highlighted = _hasErrors;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if the warnings tray contains a warning.
    /// </summary>
    public bool HasWarnings
    {
      get => _hasWarnings;
      set
      {
        _hasWarnings = value;
        _warningsToggle.Button.Highlighted = _hasWarnings;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if the info tray contains a message.
    /// </summary>
    public bool HasInfo
    {
      get => _hasInfo;
      set
      {
        _hasInfo = value;
        _infoToggle.Button.Highlighted = _hasInfo;
      }
    }

    /// <summary>
    /// Adds a code message to the matching tray.
    /// </summary>
    public void AddMessage(Code code, Diagnostic diag)
    {
      // We ignore hidden messages.
      switch (diag.Severity)
      {
        // Severities not listed here are dropped and reach no tray.
        case DiagnosticSeverity.Error: Errors.AddMessage(code, diag); break;
        case DiagnosticSeverity.Warning: Warnings.AddMessage(code, diag); break;

        // We combine the info and log messages in the Info tray
        case DiagnosticSeverity.Info:
        // Info and log messages share the Info tray, so HasInfo is true for either.
        case DiagnosticSeverity.Log:
          Infos.AddMessage(code, diag); break;
      }
    }

    /// <summary>
    /// Clear all console trays.
    /// </summary>
    public void ClearOutputs()
    {
      // Output trays only; message trays are cleared by ClearMessages.
      Terminal.ClearContents();
      DebugConsole.ClearContents();
    }

    /// <summary>
    /// Clears all message trays.
    /// </summary>
    public void ClearMessages()
    {
      Errors.ClearContents();
      Warnings.ClearContents();
      Infos.ClearContents();
    }

    /// <summary>
    /// Creates a def-out IO that will use the Terminal Tray for output.
    /// </summary>
    /// <returns></returns>
    public TerminalIO GetTerminalIO() => new(Terminal);

    /// <summary>
    /// Creates a error-out IO that will use the Terminal Tray for output.
    /// </summary>
    /// <returns></returns>
    public TerminalIO GetTerminalErrorIO() => new(Terminal) { IsErrorStream = true };
    #endregion
    #region Callbacks

    private void OnTitleBarMouseEnter(object sender, MouseEventArgs e)
    {
      // Cursor changes and clicks are ignored while trays are disabled, so the bar cannot open a
      // tray during a run.
      if (TraysEnabled)
        _titleBarGrip.Cursor = Cursors.Pointer;
    }

    private void OnTitleBarMouseLeave(object sender, MouseEventArgs e)
    {
      if (TraysEnabled)
        _titleBarGrip.Cursor = Cursors.Default;
    }

    private void OnTitleBarMouseDown(object sender, EventArgs e)
    {
      if (TraysEnabled)
        Collapsed = !Collapsed;
    }

    /// <summary>
    /// Clicking the open tray's toggle collapses or expands the panel; clicking another tray
    /// switches to it and always expands the panel.
    /// </summary>
    private void OnToggleTray(ConsoleTray trayType)
    {
      if (ActiveTray == trayType)
        Collapsed = !Collapsed;
      else
      {
        ActiveTray = trayType;
        if (Collapsed)
          Collapsed = false;
      }
    }

    private void OnTermToggleClick(object sender, EventArgs e)
    {
      OnToggleTray(ConsoleTray.Terminal);
    }

    private void OnErrorsToggleClick(object sender, EventArgs e)
    {
      OnToggleTray(ConsoleTray.Errors);
    }

    private void OnWarningsToggleClick(object sender, EventArgs e)
    {
      OnToggleTray(ConsoleTray.Warnings);
    }

    private void OnInfoToggleClick(object sender, EventArgs e)
    {
      OnToggleTray(ConsoleTray.Information);
    }

    private void OnDebugConsoleToggleClick(object sender, EventArgs e)
    {
      OnToggleTray(ConsoleTray.DebugConsole);
    }

    private void OnTitlebarMessageResolveClick(object sender, EventArgs e)
    {
      ClearTitleBarMessage();
    }
    #endregion
  }
  #endregion
}
