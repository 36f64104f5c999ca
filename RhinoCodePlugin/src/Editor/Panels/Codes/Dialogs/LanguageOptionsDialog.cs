using RhinoCodePlugin.Editor.Dialogs;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Editor.Panels.Codes.Dialogs
{
  /// <summary>
  /// Shows per-language editor toggles that start from the passed options.
  /// </summary>
  class LanguageOptionsDialog : BaseDialog
  {
    /// <summary>
    /// Starts as the passed options, so closing with Escape keeps them; UpdateOptions replaces it.
    /// </summary>
    public EditorOptions EditorOptions { get; private set; }

    // Created as field initializers: InitDialog lays them out from the base constructor, before
    // this constructor's body runs.
    readonly CheckBox _whitespaces = new CheckBox { Text = "Show White Spaces", Height = 25 };
    readonly CheckBox _minimap = new CheckBox { Text = "Show Minimap", Height = 25 };
    readonly CheckBox _diags = new CheckBox { Text = "Diagnostics (Linting)", Height = 25 };
    readonly CheckBox _completion = new CheckBox { Text = "Completion", Height = 25 };

    public LanguageOptionsDialog(Form owner, LanguageIdentity langId, EditorOptions options) : base(owner)
    {
      base.Title = $"{langId.Name} Options";
      Size = RCEStyle.LanguageOptionsSize;
      EditorOptions = options;

      _whitespaces.Checked = options.WhiteSpaces;
      _minimap.Checked = options.MiniMap;
      _diags.Checked = options.Diagnostics;
      _completion.Checked = options.Completion;

      base.KeyDown += KeyPressed;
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
          _whitespaces,
          _minimap,
          _diags,
          _completion,
          null,
          update_btn
        }
      };
    }

    void KeyPressed(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.Escape)
      {
        Close();
        // Marks the key handled so Escape is not processed further after closing.
        e.Handled = true;
      }
    }

    void UpdateOptions(object sender, EventArgs e)
    {
      // An indeterminate checkbox falls back to the value of the passed options.
      EditorOptions = new EditorOptions
      {
        WhiteSpaces = _whitespaces.Checked ?? EditorOptions.WhiteSpaces,
        MiniMap = _minimap.Checked ?? EditorOptions.MiniMap,
        Diagnostics = _diags.Checked ?? EditorOptions.Diagnostics,
        Completion = _completion.Checked ?? EditorOptions.Completion
      };
      Close();
    }
  }
}
