/*
 * A modal preferences dialog that edits the editor font in the shared options. The constructor
 * loads the stored font into the picker, falling back to the default font. Update writes the
 * picker's choice back and closes the dialog, while Escape closes it without writing. ShowDialog
 * reports changed shared options to RCE after the dialog closes, however it was closed.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Serialization;

using RhinoCodePlugin.Extensions;

namespace RhinoCodePlugin.Editor.Dialogs
{
  class EditorOptionsDialog : BaseDialog
  {
    readonly Properties.Options _sharedOpts;
    readonly Font _defaultFont;

    public static void ShowDialog(Form owner)
    {
      var dialog = new EditorOptionsDialog(owner);
      dialog.ShowModal();
      RCE.OnSharedOptionsChanged(true);
    }

    /// <summary>
    /// Initialized as a field so that it already exists when the base constructor calls InitDialog,
    /// which runs before this constructor's body.
    /// </summary>
    readonly FontPicker _fontPicker = new FontPicker();

    EditorOptionsDialog(Form owner) : base(owner)
    {
      _sharedOpts = RCE.SharedOptions;

      Title = "Preferences";
      Size = RCEStyle.EditorOptionsSize;
      if (RCE.DefaultOptions.EditorOptions.Font.HasValue)
      {
        var font = RCE.DefaultOptions.EditorOptions.Font.Value;
        _defaultFont = new Font(font.Family, font.Size);
      }

      if (_sharedOpts.EditorOptions.Font.HasValue)
      {
        // A stored font with a size of 0 or less is treated like no font and replaced by the
        // default.
        if (_sharedOpts.EditorOptions.Font.Value.Size > 0f)
        {
          _fontPicker.Value = _sharedOpts.EditorOptions.Font.Value.ToEtoFont();
        }
        else
        {
          _fontPicker.Value = _defaultFont;
        }
      }
      else
      {
        _fontPicker.Value = _defaultFont;
      }

      KeyDown += KeyPressed;
    }

    protected override void InitDialog()
    {
      var update_btn = new Button { Text = "Update" };
      update_btn.Click += UpdateOptions;

      Content = new TableLayout
      {
        Padding = new Padding(20),
        Rows =
        {
          _fontPicker,
          null,
          update_btn
        }
      };
    }

    void KeyPressed(object sender, KeyEventArgs e)
    {
      var key = e.Key;
      if (key == Keys.Escape)
      {
        Close();
        e.Handled = true;
      }
    }

    void UpdateOptions(object sender, EventArgs e)
    {
      var editorOpts = new EditorOptions(_sharedOpts.EditorOptions);

      // A choice equal to the default is stored as null, so the options hold no font of their own
      // and the constructor falls back to the default on the next load.
      if (!Equals(_fontPicker.Value, _defaultFont))
      {
        editorOpts.Font = _fontPicker.Value.ToEditorFont();
      }
      else
      {
        editorOpts.Font = null;
      }

      _sharedOpts.EditorOptions = editorOpts;

      Close();
    }
  }
}
