using RhinoCodePlugin.Editor.Dialogs;
using System;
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
    /// Stays null until UpdateOptions runs, so closing with Escape leaves it unset.
    /// </summary>
    public EditorOptions EditorOptions { get; private set; }

    readonly CheckBox _whitespaces;
    readonly CheckBox _minimap;
    readonly CheckBox _diags;
    readonly CheckBox _completion;

    public LanguageOptionsDialog(Form owner, LanguageIdentity langId, EditorOptions options) : base(owner)
    {
      _whitespaces = new CheckBox { Text = "Show White Spaces", Height = 25 };
      _minimap = new CheckBox { Text = "Show Minimap", Height = 25 };
      _diags = new CheckBox { Text = "Diagnostics (Linting)", Height = 25 };
      _completion = new CheckBox { Text = "Completion", Height = 25 };

      base.Title = $"{langId.Name} Options";
      Size = RCEStyle.LanguageOptionsSize;

      _whitespaces.Checked = options.WhiteSpaces;
      _minimap.Checked = options.MiniMap;
      _diags.Checked = options.Diagnostics;
      _completion.Checked = options.Completion;

      base.KeyDown += KeyPressed;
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
      // An indeterminate checkbox falls back to the previous value, which throws if EditorOptions
      // is still null.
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
