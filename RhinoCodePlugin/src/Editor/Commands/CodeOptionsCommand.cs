/*
 * Opens the modal language options dialog for the active code's language, then replaces that
 * language's entry in the shared options with the dialog's options minus the defaults, and raises
 * the shared-options change. Without an active code nothing happens.
 */
using System.Linq;
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.languageOptions", "Language Options", "Open Language Options", Keys.Shift | Keys.Comma, true, false)]
  class CodeOptionsCommand : WithCodeCommand
  {
    public CodeOptionsCommand() : base("ScriptOptionsButton.png")
    { }

    public override void ExecuteWith(RCE rce)
    {
      var state = rce.ActiveState;
      var activeCode = state.ActiveCode;
      if (activeCode is not null)
      {
        var options = rce.GetEditorOptions(activeCode.Language.Id);
        var dialog = new Panels.Codes.Dialogs.LanguageOptionsDialog(rce, activeCode.Language.Id, options);
        dialog.ShowModal();

        // ToList copies the entries so that List.Find can locate the matching one before it is
        // removed.
        var langOption = RCE.SharedOptions.LanguageOptions.ToList()
                            .Find(lo => lo.LanguageId == activeCode.Language.Id);

        if (langOption is not null)
          RCE.SharedOptions.LanguageOptions.Remove(langOption);

        // When the difference equals default, the removed entry is not replaced, so the language
        // is left with no entry of its own.
        var newOptions = dialog.EditorOptions - RCE.DefaultOptions.EditorOptions;
        if (newOptions != default)
          RCE.SharedOptions.LanguageOptions.Add(
            new Properties.LanguageOptions(activeCode.Language.Id) {EditorOptions = newOptions}
          );

        RCE.OnSharedOptionsChanged(true);
      }
    }
  }
}
