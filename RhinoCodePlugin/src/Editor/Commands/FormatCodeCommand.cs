/*
 * Formats the active code in the editor. It uses the language's format options from the editor
 * options when those hold a value, and the default formatting otherwise. Any exception during
 * formatting is caught and shown as an error notice with its message. The button is enabled only
 * while editing code whose language reports formatting support.
 */
using System;
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;

using CodeEditor = Rhino.Runtime.Code.Editing.IEditorSupport;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.formatCode", "Format", "Format Active Code")]
  class FormatCodeCommand : WithCodeCommand
  {
    public FormatCodeCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      // With no active code there is nothing to format.
      if (code is null)
      {
        return;
      }

      try
      {
        // FormatOptions is nullable: a value goes to the Format overload that takes options, and
        // no value selects the parameterless overload.
        var opts = rce.GetEditorOptions(code.Language.Id).FormatOptions;
        if (opts.HasValue)
          rce.Codes.Format(code, opts.Value);
        else rce.Codes.Format(code);
      }
      catch (Exception e)
      {
        rce.NotifyError(e.Message);
      }
    }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
        case RCEState.State.Idling:
          Enabled = false;
          break;
        case RCEState.State.EditingCode:
        {
          var code = state.ActiveCode;
          if (code is not null)
          {
            CodeEditor support = code.Language.EditorSupport;
            // The property pattern is false both when support is null and when
            // Capabilities.Formatting is false, so a language without editor support disables the
            // command.
            Enabled = support is { Capabilities: { Formatting: true } };
          }
          else Enabled = false;
          break;
        }
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }
}
