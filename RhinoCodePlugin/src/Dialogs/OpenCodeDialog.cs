/*
 * Shows a single-selection open-file dialog limited to code file extensions. The parameterless
 * ShowDialog keeps only languages whose storage filter is a StorageExtensionFilter and passes them
 * to the list overload. That overload groups extensions by Id.Name into one filter per name. The
 * single-language overload builds just one filter, titled with the pretty name. Stored extensions
 * carry no dot, so one is prepended.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlugin.Dialogs
{
  class OpenCodeDialog : OpenFileDialog
  {
    public override DialogResult ShowDialog(Window parent)
    {
      var langs = RhinoCode.Languages.Query().Where(l => l.StorageFilter is StorageExtensionFilter);
      return ShowDialog(parent, langs);
    }

    public DialogResult ShowDialog(Window parent, IEnumerable<ILanguage> langs)
    {
      // Let's control the extension of some laguages that keeps unifying
      // .cs with some use cases of .csx ...
      var unified = new Dictionary<string, HashSet<string>>();
      foreach (var lang in langs)
      {
        // Callers must pass only languages with a StorageExtensionFilter, or this cast throws.
        var exts = ((StorageExtensionFilter)lang.StorageFilter).Extensions;
        // A repeated name merges into the existing set, so extensions cs and csx from two entries
        // become one filter listing .cs and .csx.
        if (unified.TryGetValue(lang.Id.Name, out var extsSet))
        {
          foreach (var ext in exts) extsSet.Add("." + ext);
        }
        else unified[lang.Id.Name] = new HashSet<string>(exts.Select(ext => "." + ext));
      }

      var filters = new List<FileFilter>();
      foreach (var pair in unified)
      {
        filters.Add(new FileFilter()
        {
          Name = pair.Key,
          Extensions = pair.Value.ToArray()
        });
      }

      MultiSelect = false;
      Title = "Open Code";
      foreach (var filter in filters) Filters.Add(filter);
      return base.ShowDialog(parent);
    }

    public DialogResult ShowDialog(Window parent, ILanguage lang)
    {
      var exts = ((StorageExtensionFilter)lang.StorageFilter).Extensions;

      MultiSelect = false;
      Title = "Open " + lang.Id.Name + " Code";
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
