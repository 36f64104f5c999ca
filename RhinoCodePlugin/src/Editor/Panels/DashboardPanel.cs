/*
 * Builds the editor's main button bar from editor commands and keeps two of its buttons in step
 * with the editor state. InitPanel creates each button from its command and places three groups in
 * one row: new/open, run, and publish/save. The new/open and publish/save groups take the spare
 * width, so the run group sits between them. UpdateState sets a running flag that drives the run
 * button's play display. The same flag gates the hover handler that reveals the run-forever and
 * debug-run buttons, which hide again when the pointer leaves the whole run group.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Controls;

namespace RhinoCodePlugin.Editor.Panels
{
  #region DashboardPanel

  /// <summary>
  /// Provides the panel which shows the primary command buttons.
  /// </summary>
  [Style("rhino.runtime.code.editor.panels.dashboard")]
  internal class DashboardPanel : BasePanel, ICommandsControl, IStatedControl, IStyledControl
  {
    #region Members

    /// <summary>
    /// Provides an icon button that belongs to a language family.
    /// </summary>
    [Style("rhino.runtime.code.editor.generic.iconbutton")]
    private class LanguageButton : IconButton
    {
      public string LanguageFamily { get; }
      public LanguageButton(string langFamily, string iconName) : base(iconName) => LanguageFamily = langFamily;
    }

    #region Buttons

    private TableLayout _inputMainPanel;
    private IconButton _newCodeButton;
    private IconButton _openCodeButton;

    private TableLayout _runMainPanel;
    private IconFramesButton _runButton;
    private IconButton _runForeverButton;
    private IconButton _runDbgButton;

    private TableLayout _outputMainPanel;
    private IconButton _saveCodeButton;
    private IconButton _saveAllCodesButton;
    private IconButton _publishCodeButton;
    #endregion

    /// <summary>
    /// True while code is restoring, playing or playing forever. It is set only by UpdateState and
    /// read both for the run button's Play display and to keep the extra run buttons hidden during
    /// a run.
    /// </summary>
    private bool _isRunning;
    #endregion
    #region ICommandsControl

    /// <summary>
    /// Updates the command buttons.
    /// </summary>
    /// <param name="rce">The rce instance.</param>
    void ICommandsControl.UpdateCommands(RCE rce)
    {
    }

    #endregion
    #region IStatedControl code

    /// <summary>
    /// The restoring and play states mark the dashboard as running.
    /// </summary>
    void IStatedControl.UpdateState(RCE rce)
    {
      var state = rce.ActiveState;

      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          _isRunning = false;
          break;

        case RCEState.State.Idling:
          _isRunning = false;
          break;

        case RCEState.State.EditingCode:
          _isRunning = false;
          // Save-all shows only when more than one code is open; a count of zero leaves its
          // visibility as the last state left it.
          var numCodes = state.Codes.Count;
          if (numCodes == 1) // Single Code
            _saveAllCodesButton.Visible = false;
          else if (numCodes > 1) // Multi Code
            _saveAllCodesButton.Visible = true;
          break;

        case RCEState.State.RestoringCode:
          _isRunning = true;
          break;

        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
          _isRunning = true;
          break;

        case RCEState.State.DebuggingCode:
          _isRunning = false;
          break;
      }

      // Set after the switch so each handled state updates the button; a state value not listed
      // keeps the previous flag.
      _runButton.Play = _isRunning;
    }
    #endregion
    #region IStyledControl code

    void IStyledControl.UpdateStyle(RCE rce)
    {
      BackgroundColor = rce.ActiveStyle.FieldColor;
    }
    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DashboardPanel"/> class.
    /// </summary>
    public DashboardPanel(RCECommands cmds)
      : base(cmds)
    {

    }
    #endregion
    #region Code

    /// <summary>
    /// Initializes this panel.
    /// </summary>
    protected override void InitPanel(RCECommands cmds)
    {
      Padding = new Padding(RCEStyle.LayoutSpacing, RCEStyle.LayoutSpacing);
      BackgroundColor = SystemColors.Control;

      _newCodeButton = cmds.Find<NewCodeCommand>().CreateIconButton();
      _openCodeButton = cmds.Find<OpenCodeCommand>().CreateIconButton();

      _inputMainPanel = new TableLayout
      {
        Rows = { new TableRow { Cells = { _newCodeButton, _openCodeButton, null } } }
      };

      // The factory overload makes the run button a full-size IconFramesButton, whose Play
      // property UpdateState drives.
      _runButton = cmds.Find<RunCodeCommand>().CreateIconButton<IconFramesButton>(name => new IconFramesButton(name) { Small = false });
      _runForeverButton = cmds.Find<RunForeverCodeCommand>().CreateIconButton();
      // Starts hidden and only becomes visible through the hover handler on the run button.
      _runForeverButton.Visible = false;
      _runDbgButton = cmds.Find<RunDebugCodeCommand>().CreateIconButton();
      _runDbgButton.Visible = false;

      _runMainPanel = new TableLayout
      {
        Rows = { new TableRow { Cells = { _runButton, _runForeverButton, _runDbgButton } } }
      };
      // Extra run buttons hide only on leaving the whole run panel, so the pointer can reach them.
      _runButton.MouseEnter += OnRunButtonMouseEnter;
      _runMainPanel.MouseLeave += OnRunButtonMouseLeave;

      _saveCodeButton = cmds.Find<SaveCodeCommand>().CreateIconButton();
      _saveAllCodesButton = cmds.Find<SaveAllCodesCommand>().CreateIconButton();
      // Hidden until UpdateState sees more than one open code.
      _saveAllCodesButton.Visible = false;
      _publishCodeButton = cmds.Find<PublishCodeCommand>().CreateIconButton();

      _outputMainPanel = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              null,
              _publishCodeButton,
              _saveCodeButton,
              _saveAllCodesButton,
            }
          }
        }
      };

      Content = new TableLayout
      {
        Style = "rhino.runtime.code.editor.generic.buttonbar.horiz",
        Spacing = new Size(RCEStyle.LayoutSpacing, 0),
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              new TableCell
              {
                // The input and output groups both scale, so they split the spare width and the
                // unscaled run group stays between them.
                ScaleWidth = true,
                Control = _inputMainPanel,
              },

              _runMainPanel,

              new TableCell
              {
                ScaleWidth = true,
                Control = new TableLayout
                {
                  Rows =
                  {
                    new TableRow
                    {
                      // The leading null cell absorbs the free space, pushing publish and save
                      // buttons to the right edge.
                      Cells =
                      {
                        null,
                        _outputMainPanel,
                      },
                    },
                  },
                },
              },
            },
          },
        },
      };
    }

    private void OnRunButtonMouseLeave(object sender, MouseEventArgs e)
    {
      // Fires on the run panel, not the run button, so the pointer can move onto the extra buttons
      // without hiding them.
      _runForeverButton.Visible = false;
      _runDbgButton.Visible = false;
    }

    private void OnRunButtonMouseEnter(object sender, MouseEventArgs e)
    {
      // Hovering during a run or while the run command is disabled leaves only the run button
      // visible.
      if (_runButton.Enabled && !_isRunning)
      {
        _runForeverButton.Visible = true;
        _runDbgButton.Visible = true;
      }
    }
    #endregion
  }
  #endregion
}
