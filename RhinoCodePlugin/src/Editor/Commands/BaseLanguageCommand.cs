using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlugin.Editor.Attributes;
using System.ComponentModel;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Base abstract class for the creation or open of a new code from a language.
  /// This is available to the code creation button of the editor.
  /// </summary>
  abstract class BaseLanguageCommand : BaseCommand
  {
    /// <summary>
    /// This identity is resolved again at each use, so a language that is removed or not yet loaded
    /// simply disables or skips the command.
    /// </summary>
    public LanguageIdentity LanguageId { get; }

    public BaseLanguageCommand(LanguageIdentity langId, string iconResource) : base(iconResource)
    {
      LanguageId = langId;
    }

    /// <summary>
    /// Update the enables state of the command.
    /// </summary>
    /// <param name="rce"></param>
    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      var lang = RhinoCode.Languages.OfIdentity(LanguageId);
      // The command is enabled only when the language exists and is in its ready state. Otherwise
      // it stays off whatever the editor state.
      if (lang is ILanguage language
        && language.Status.CurrentState is Rhino.Runtime.Code.Languages.LanguageReadyState)
      {
        switch (state.CurrentState)
        {
          // New or open is allowed both with and without an open code.
          case RCEState.State.Idling:
          case RCEState.State.EditingCode:
            Enabled = true;
            break;
          case RCEState.State.NotSet:
            Enabled = false;
            break;
          // Restoring, running or debugging code blocks creating or opening code.
          case RCEState.State.RestoringCode:
          case RCEState.State.PlayingCode:
          case RCEState.State.PlayingForeverCode:
          case RCEState.State.DebuggingCode:
            Enabled = false;
            break;
        }
      }
      else Enabled = false;
    }
  }

  /// <summary>
  /// Command for the creation of a new code from the specified language.
  /// </summary>
  class NewCodeOfLanguageCommand : BaseLanguageCommand
  {
    public NewCodeOfLanguageCommand(LanguageIdentity langId) : base(langId, "NewButton.png")
    {
      MenuText = "New " + langId.PrettyName;
      ToolTip = "Create new " + langId.PrettyName + " code";

      // The icon is chosen by language family; unknown families fall back to the generic new icon.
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
      // An unknown language identity makes this a no-op without an error message.
      if (lang != null) NewCode(rce, lang);
    }

    /// <summary>
    /// Create a new code for an instance of the editor of the specified
    /// programming language.
    /// </summary>
    /// <param name="rce"></param>
    /// <param name="lang"></param>
    protected static void NewCode(RCE rce, ILanguage lang)
    {
      if (lang != null)
      {
        var code = lang.CreateCode();
        // A language that returns no code is reported rather than failing silently.
        if (code != null) NewCode(rce, code);
        else rce.NotifyError(lang.Id.PrettyName + " can not create new code");
      }
    }

    /// <summary>
    /// Create a new code for an instance of the editor using the specified
    /// code instance.
    /// </summary>
    /// <param name="rce"></param>
    /// <param name="code"></param>
    protected static void NewCode(RCE rce, Rhino.Runtime.Code.Code code)
    {
      if (code != null)
      {
        // Codes are matched by equality. If an equal code is already open it is activated, and the
        // fresh duplicate is disposed because it was never added.
        var tgtCode = rce.ActiveState.Codes.Find(c => c == code);
        if (tgtCode != null)
        {
          rce.ActiveState.ActiveCode = tgtCode;
          code.Dispose();
        }
        else rce.ActiveState.AddCode(code);
      }
    }
  }

  /// <summary>
  /// Command for the creation of a new code from a specific template and programming language.
  /// </summary>
  class NewTemplateOfLanguageCommand : NewCodeOfLanguageCommand
  {
    public Rhino.Runtime.Code.CodeTemplate Template { get; }
    public NewTemplateOfLanguageCommand(LanguageIdentity langId, Rhino.Runtime.Code.CodeTemplate template) : base(langId)
    {
      Template = template;
      // Including the template name keeps menu text unique across templates of one language, e.g.
      // "New Script Python" next to "New Python".
      MenuText = "New " + Template.Name + " " + langId.PrettyName;
      ToolTip = "Create new " + langId.PrettyName + " code from " + Template.Name + " template";
    }

    /// <summary>
    /// Execute the command for an instance of the code editor.
    /// </summary>
    /// <param name="rce"></param>
    public override void ExecuteWith(RCE rce)
    {
      var lang = RhinoCode.Languages.OfIdentity(LanguageId);
      if (lang != null)
      {
        // The template is passed to the language, which may return null; that case is reported by
        // naming the template.
        var code = lang.CreateCode(Template);
        if (code != null) NewCode(rce, code);
        else rce.NotifyError(lang.Id.PrettyName + " can not create new code from template \"" + Template.Name + "\"");
      }
    }
  }
}
