/*
 * Reformats the active code through the editor's code formatter with IndentWithSpaces set to true,
 * and does nothing when no code is active; other format options keep the defaults of a new
 * EditorFormatOptions.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Editing;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.convertIndentToSpaces", "Convert Indentation to Spaces", "Convert indentation to spaces", Keys.None, true, false)]
  class ConvertIndentationToSpacesCommand : WithCodeCommand
  {
    public ConvertIndentationToSpacesCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      var activeCode = rce.ActiveState.ActiveCode;
      if (activeCode is not null)
        rce.Codes.Format(activeCode, new EditorFormatOptions() {IndentWithSpaces = true});
    }
  }
}
