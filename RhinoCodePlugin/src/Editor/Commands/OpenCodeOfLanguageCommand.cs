using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlugin.Dialogs;
using RhinoCodePlugin.Editor.Attributes;
using System.ComponentModel;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Command for the opening an existing code file of a specific programming language.
  /// </summary>
  class OpenCodeOfLanguageCommand : BaseLanguageCommand
  {
    /// <summary>
    /// The menu and tooltip say Open, while the icon is picked by family exactly as for new code.
    /// </summary>
    public OpenCodeOfLanguageCommand(LanguageIdentity langId) : base(langId, "OpenButton.png")
    {
      MenuText = "Open " + langId.PrettyName;
      ToolTip = "Open an existing " + langId.PrettyName + " code";

      switch (langId.Taxon.Family)
      {
        case "python":
          IconResource = "NewPythonButton.png";
          break;
        case "csharp":
          IconResource = "NewCSharpButton.png";
          break;
        case "visualbasic":
          IconResource = "NewVisualBasicButton.png";
          break;
        case "rhinoscript":
          IconResource = "NewRhinoScriptButton.png";
          break;
        case "glsl":
          IconResource = "NewGLButton.png";
          break;
        default:
          IconResource = "NewButton.png";
          break;
      }
    }

    /// <summary>
    /// Execute the command for an instance of the code editor.
    /// </summary>
    /// <param name="rce"></param>
    public override void ExecuteWith(RCE rce)
    {
      var lang = RhinoCode.Languages.OfIdentity(LanguageId);
      if (lang != null) OpenCode(rce, lang);
    }

    /// <summary>
    /// Open existing file(s) for an instance of the code editor using the specified
    /// programming language <see cref="LanguageIdentity"/>.
    /// </summary>
    /// <param name="rce"></param>
    /// <param name="lang"></param>
    protected static void OpenCode(RCE rce, ILanguage lang)
    {
      if (lang != null)
      {
        // The dialog is filtered to this language's extensions, and only a confirmed choice opens
        // a file.
        var ofd = new OpenCodeDialog();
        if (DialogResult.Ok == ofd.ShowDialog(rce, lang))
        {
          OpenCode(rce, lang, new FileStorage(ofd.FileName));
        }
      }
      else rce.NotifyError("This editor does not have a code selector for " + lang.Id.PrettyName);
    }

    /// <summary>
    /// Open an existing file for an instance of the code editor using the specified
    /// programming language <see cref="LanguageIdentity"/> and the file path.
    /// </summary>
    /// <param name="rce"></param>
    /// <param name="lang"></param>
    protected static void OpenCode(RCE rce, ILanguage lang, FileStorage fstore)
    {
      // Creating code from storage can fail and return null, which is reported with the file path.
      var code = lang.CreateCode(fstore);
      if (code != null)
      {
        // An equal code already open is activated and the new instance disposed, so the same code
        // is never listed twice.
        var tgtCode = rce.ActiveState.Codes.Find(c => c == code);
        if (tgtCode != null)
        {
          rce.ActiveState.ActiveCode = tgtCode;
          code.Dispose();
        }
        else rce.ActiveState.AddCode(code);
      }
      else rce.NotifyError(lang.Id.PrettyName + " can not open file at " + fstore.FilePath);
    }
  }
}
