/*
 * A borderless popup that shows prompt items under a text box and narrows the list as the user
 * types. When it closes, it runs the selected item. Up and Down move the selection with
 * wraparound. Enter, a click in the list or losing focus all close the window and run the
 * selection, while Escape closes it without running anything. Commands must be set before Show,
 * which fills the list from it.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using RhinoCodePlugin.Editor.Controls;

namespace RhinoCodePlugin.Editor.Dialogs
{
  partial class BasePrompt : Form
  {
    readonly TextBox _prompt = new TextBox();
    readonly BaseListBox<BasePromptItem> _cmdList = new BaseListBox<BasePromptItem>();

    /// <summary>
    /// Ctrl+A is matched with HasFlag, so it still counts when other modifiers are held at the same
    /// time.
    /// </summary>
    static readonly Keys s_modifier = Keys.Control;

    /// <summary>
    /// Starts false, so a close runs the selected item; Escape sets it to cancel the prompt.
    /// </summary>
    bool _cancel;

    public IEnumerable<BasePromptItem> Commands { get; set; } = new List<BasePromptItem>();
    public string DisplayText { get; set; } = string.Empty;

    public BasePrompt(RCE rce)
    {
      Owner = rce;
      BackgroundColor = rce.ActiveStyle.CommandPanelFieldColor;
      _cmdList.BackgroundColor = rce.ActiveStyle.CommandPanelFieldColor;
      _prompt.BackgroundColor = rce.ActiveStyle.CommandPanelInputColor;

      WindowStyle = WindowStyle.None;
      Padding = new Padding(5, 5, 5, 10);
      // The prompt is half the owner's width, and a height of -1 lets Eto size it to its content.
      // It is placed a quarter-width in and 100 pixels down. For example, an 800-wide editor at
      // X=100 gives a 400-wide prompt at X=300.
      ClientSize = new Size(rce.Width / 2, -1);
      Resizable = false;
      Location = new Point(rce.Width / 4 + rce.Location.X, rce.Location.Y + 100);

      LostFocus += OnLostFocus;
      Closed += OnClosed;

      _prompt.KeyDown += OnPromptKeyDown;
      _prompt.TextChanged += OnPromptTextChanged;
      _cmdList.MouseDown += OnListMouseDown;

      InitPrompt();
    }

    void OnClosed(object sender, EventArgs e)
    {
      // This runs on every close path. If SelectedItem is null because the filter left nothing
      // selected, nothing runs.
      if (!_cancel)
      {
        _cmdList.SelectedItem?.OnSelected();
      }
    }

    void OnLostFocus(object sender, EventArgs e)
    {
      Close();
    }

    void OnPromptKeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Keys.Enter:
          _cancel = false;
          e.Handled = true;
          Close();
          break;

        case Keys.Escape:
          _cancel = true;
          e.Handled = true;
          Close();
          break;

        case Keys.Up:
        case Keys.Down:
          e.Handled = true;
          UpdateCmdIndex(e.Key);
          break;

        case Keys.A:
          if (e.Modifiers.HasFlag(s_modifier))
          {
            e.Handled = true;
            _prompt.SelectAll();
          }
          break;

        // Any other key, plain letters included, goes to the form's OnKeyDown with Handled left
        // false, so the keystroke still edits the text.
        default:
          base.OnKeyDown(e);
          break;
      }
    }

    /// <summary>
    /// Moves the selection one step with wraparound. With 3 items, Down from index 2 goes to 0 and
    /// Up from index 0 goes to 2.
    /// </summary>
    void UpdateCmdIndex(Keys key)
    {
      var index = _cmdList.SelectedIndex;
      var count = _cmdList.Count;

      switch (key)
      {
        case Keys.Up:
          index--;
          // Moving up from the first item, or with nothing selected, wraps to the last.
          if (index < 0)
          {
            index = count - 1;
          }

          _cmdList.SelectedIndex = index;
          break;

        case Keys.Down:
          index++;
          if (index >= count)
          {
            index = 0;
          }

          _cmdList.SelectedIndex = index;
          break;
      }
    }

    void OnPromptTextChanged(object sender, EventArgs e)
    {
      var key = _prompt.Text;

      _cmdList.SuspendLayout();
      _cmdList.Items.Clear();

      // Matches a case-insensitive substring of Name, so an empty text matches every item and
      // restores the full list. Layout is suspended while Items is rebuilt on each keystroke.
      foreach (var item in Commands)
      {
        if (item.Name.ToLower().Contains(key.ToLower()))
          _cmdList.Items.Add(item);
      }

      _cmdList.ResumeLayout();
    }

    void OnListMouseDown(object sender, MouseEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// This hides Form.Show, so a call through a Form-typed reference skips setting the placeholder
    /// and filling the list. Each call refills the list from Commands, dropping any earlier
    /// filtered list.
    /// </summary>
    public void Show()
    {
      _prompt.PlaceholderText = DisplayText;

      _cmdList.SuspendLayout();
      _cmdList.Items.Clear();
      foreach (var item in Commands)
      {
        _cmdList.Items.Add(item);
      }
      _cmdList.ResumeLayout();

      base.Show();
    }
  }
}
