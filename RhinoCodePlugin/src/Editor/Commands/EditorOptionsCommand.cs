/*
 * Opens the code editor preferences dialog for the given editor through
 * EditorOptionsDialog.ShowDialog; any option handling takes place inside that dialog.
 */
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Dialogs;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.editorOptions", "Preferences", "Open Code Editor Preferences", Keys.Comma, true, false)]
  class EditorOptionsCommand : WithInitCommand
  {
    public EditorOptionsCommand() : base("OptionsButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      EditorOptionsDialog.ShowDialog(rce);
    }
  }
}
