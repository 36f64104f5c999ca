using Eto.Forms;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using System.Linq;

namespace RhinoCodePlugin.Dialogs
{
  class SaveCodeDialog : SaveFileDialog
  {
    public SaveCodeDialog(string codeTitle)
    {
      // The title is overwritten with the language name when the dialog is shown with a language;
      // the code's title is offered as the file name.
      Title = "Save Code";
      FileName = codeTitle;
    }

    public DialogResult ShowDialog(Window parent, ILanguage lang)
    {
      // The cast throws for a language whose storage filter is not extension based.
      var exts = ((StorageExtensionFilter)lang.StorageFilter).Extensions;

      Title = "Save " + lang.Id.Name + " Code";
      // The filter is appended, so reusing one instance accumulates filters.
      Filters.Add(new FileFilter
      {
        Name = lang.Id.PrettyName,
        Extensions = exts.Select(ext => "." + ext).ToArray()
      }
      );
      return base.ShowDialog(parent);
    }
  }
}
