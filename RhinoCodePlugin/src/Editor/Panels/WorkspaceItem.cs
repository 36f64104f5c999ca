/*
 * List row for one saved workspace. It swaps between two layouts that reuse the same controls. The
 * normal layout shows the title plus rename and delete buttons, which appear only while the
 * pointer is over an enabled row. The rename layout shows a text box and a finish button. Mouse
 * handlers keep focus in the text box while renaming and stop clicks on the row's buttons from
 * also selecting the row. Renamed and Deleted are raised for the owner to act on.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Ed;
using RhinoCodePlugin.Editor.Controls;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Panels
{
  /// <summary>
  /// An item in the workspace manager for loading an existing workspace.
  /// </summary>
  internal class WorkspaceItem : BaseListItem
  {
    readonly IconButton _renameStartButton;
    readonly IconButton _renameFinishButton;
    readonly IconButton _deleteButton;

    readonly TextBox _renameBox;
    readonly Label _title;

    bool _isRenaming;

    public Workspace Workspace { get; }

    /// <summary>
    /// Formats the last-active time in local time as month/day/year followed by 12-hour time with
    /// an AM/PM designator.
    /// </summary>
    static string GetWorkspaceTitle(Workspace workspace)
    {
      return workspace.LastActive.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
    }

    public event EventHandler Renamed;
    public event EventHandler Deleted;

    /// <summary>
    /// Named by the workspace's title, or by its last-active time when it has none. The rename and
    /// delete buttons stay hidden until the pointer is over the item.
    /// </summary>
    public WorkspaceItem(Workspace workspace)
    {
      Workspace = workspace;
      Name = string.IsNullOrEmpty(workspace.Title) ? GetWorkspaceTitle(workspace) : workspace.Title;

      _title = new Label();
      // Binds the label's text to this item's Name.
      _title.Bind(t => t.Text, this, i => i.Name);

      _renameBox = new TextBox();
      _renameBox.KeyDown += OnRenameBoxKeyDown;

      _renameStartButton = new IconButton("EditWorkspace.png") { Small = true, ToolTip = "Rename Workspace", Visible = false };
      _renameStartButton.Click += OnRenameStartClicked;
      // The finish button has no hover rule, so it shows whenever the rename layout is active.
      _renameFinishButton = new IconButton("ResolveButton.png") { Small = true, ToolTip = "Finish Renaming" };
      _renameFinishButton.Click += OnRenameFinishClicked;
      _deleteButton = new IconButton("DeleteWorkspace.png") { Small = true, ToolTip = "Delete Workspace", Visible = false };
      _deleteButton.Click += OnDeleteClicked;

      // Builds the initial, non-renaming layout.
      ShowWorkspaceControls();
    }

    protected override void OnMouseDown(object sender, MouseEventArgs e)
    {
      var screenPt = PointToScreen(e.Location);
      if (_isRenaming)
      {
        // While renaming, a click anywhere except the finish button puts focus back in the text
        // box. A click on the finish button is left unhandled so the button receives it.
        if (!_renameFinishButton.RectangleToScreen(_renameFinishButton.Bounds).Contains(screenPt))
        {
          _renameBox.Focus();
        }
        else
        {
          e.Handled = false;
        }

        return;
      }

      if (Enabled)
      {
        // Clicks on the rename or delete button skip the base row handling and go to the button.
        if (!_renameStartButton.RectangleToScreen(_renameStartButton.Bounds).Contains(screenPt) &&
            !_deleteButton.RectangleToScreen(_deleteButton.Bounds).Contains(screenPt))
        {
          base.OnMouseDown(sender, e);
        }
        else
        {
          e.Handled = false;
        }
      }
    }

    protected override void OnMouseEnter(object sender, MouseEventArgs e)
    {
      // While renaming, hovering only refocuses the text box and does not show the hover buttons.
      if (_isRenaming)
      {
        _renameBox.Focus();
        return;
      }

      if (Enabled)
      {
        _renameStartButton.Visible = true;
        _deleteButton.Visible = true;
        base.OnMouseEnter(sender, e);
      }

    }

    protected override void OnMouseLeave(object sender, MouseEventArgs e)
    {
      // Hides the buttons in every state, including when the row is disabled.
      _renameStartButton.Visible = false;
      _deleteButton.Visible = false;
      base.OnMouseLeave(sender, e);
    }

    void ShowRenameControls()
    {
      _isRenaming = true;
      _renameBox.Text = Name;

      // The null cell leaves empty space between the text box and the finish button.
      Content = new TableLayout
      {
        Height = 20,
        Width = 300,
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _imageContainer,
              _renameBox,
              null,
              _renameFinishButton
            }
          }
        }
      };

      _renameBox.Focus();
    }

    void OnRename()
    {
      // Blank or whitespace-only text keeps the current Name. Renamed is still raised in that
      // case.
      var doRename = !string.IsNullOrWhiteSpace(_renameBox.Text);

      ShowWorkspaceControls();

      Name = doRename ? _renameBox.Text : Name;
      Renamed?.Invoke(this, EventArgs.Empty);
    }

    void OnDelete()
    {
      Deleted?.Invoke(this, EventArgs.Empty);
    }

    void ShowWorkspaceControls()
    {
      _isRenaming = false;

      var layout = new TableLayout
      {
        Height = 20,
        Width = 300,
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _imageContainer,
              _title,
              null,
              new StackLayout
              {
                Width = 40,
                Orientation = Orientation.Horizontal,
                Items =
                {
                  _renameStartButton,
                  _deleteButton
                }
              }
            }
          }
        }
      };

      Content = layout;
    }

    void OnRenameStartClicked(object s, EventArgs e)
    {
      ShowRenameControls();
    }

    void OnRenameFinishClicked(object s, EventArgs e)
    {
      OnRename();
    }

    void OnDeleteClicked(object s, EventArgs e)
    {
      OnDelete();
    }

    void OnRenameBoxKeyDown(object s, KeyEventArgs e)
    {
      // Escape ends renaming the same way as the finish button, so any non-blank text is applied
      // rather than discarded.
      if (e.Key == Keys.Escape)
      {
        OnRename();
      }
    }
  }
}
