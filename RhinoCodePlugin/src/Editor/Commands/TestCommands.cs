/*
 * Commands for internal testing of the editor. They show status bar notices of each kind, run code
 * on a worker thread, search for a fixed pattern, switch themes, and toggle completions,
 * diagnostics, minimap and white space. The notice, run, search and theme commands share
 * BaseTestCommand, which gives them the default icon and enables them only in Idling and
 * EditingCode. The four toggles derive from WithCodeCommand instead and take their enabled state
 * from it.
 */
using Eto.Forms;
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;

namespace RhinoCodePlugin.Editor.Commands
{
  abstract class BaseTestCommand : BaseCommand
  {
    public BaseTestCommand() : base("DefaultButton.png") { }

    public override void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      // NotSet and the restoring, playing, playing-forever and debugging states disable the
      // command, so a test cannot be started from its button while code is restored or run.
      switch (state.CurrentState)
      {
        case RCEState.State.NotSet:
          Enabled = false;
          break;
        case RCEState.State.Idling:
        case RCEState.State.EditingCode:
          Enabled = true;
          break;
        case RCEState.State.RestoringCode:
        case RCEState.State.PlayingCode:
        case RCEState.State.PlayingForeverCode:
        case RCEState.State.DebuggingCode:
          Enabled = false;
          break;
      }
    }
  }


  #region Test commands left for internal testing

  [CommandInfo("rhinocode.editor.testOkMessage", "Test Ok Message", "Shows a test ok message on the status bar")]
  class TestOkMessageCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyOk("Testing ok message on status bar");
    }
  }

  [CommandInfo("rhinocode.editor.testErrorMessage", "Test Error Message", "Shows a test error message on the status bar")]
  class TestErrorMessageCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyError("Testing error message on status bar");
    }
  }

  [CommandInfo("rhinocode.editor.testWarningMessage", "Test Warning Message", "Shows a test warning message on the status bar")]
  class TestWarningMessageCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWarning("Testing warning message on status bar");
    }
  }

  [CommandInfo("rhinocode.editor.testInfoMessage", "Test Info Message", "Shows a test info message on the status bar")]
  class TestInfoMessageCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyInfo("Testing info message on status bar");
    }
  }

  [CommandInfo("rhinocode.editor.runCodeAsync", "Run Async", "Run Active Code on dedicated thread")]
  class RunCodeAsyncCommand : BaseTestCommand
  {
    /// <summary>
    /// Because the method is async void, it returns to its caller at the first await, and the
    /// caller cannot wait for the run to end.
    /// </summary>
    public async override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null)
      {
        // If the language id does not resolve through RhinoCode.Languages, the command ends
        // without any notice.
        var lang = RhinoCode.Languages.OfIdentity(code.Language.Id);
        if (lang is not null)
        {
          // The run needs code with a status above Unstored. Unsaved code is stored before the
          // run, and never-stored code gets an error notice instead.
          if (code.StoredStatus > Code.StorageStatus.Unstored)
          {
            if (code.StoredStatus == Code.StorageStatus.Unsaved)
              code.Store();

            // The run happens on the thread pool. Its boolean outcome is written only to the
            // RhinoCode info log and is not shown in the editor.
            var result = await Task.Run<bool>(() => {
              return RunCode(lang, code);
            });
            
            RhinoCode.Logger.Info($"Server: {result}");
          }
          else rce.NotifyError("Code is not yet stored");
        }
      }
      else rce.NotifyError("No active codes");
    }

    private static bool RunCode(Rhino.Runtime.Code.Languages.ILanguage language, Code code)
    {
      // Unlike RunCodeCommand, no output or error writers are set on ExecConfigs here. The result
      // is true only for ExecResult.Ran, and every other result maps to false.
      return code.Run(new Rhino.Runtime.Code.Execution.ExecConfigs()) == Rhino.Runtime.Code.Execution.ExecResult.Ran;
    }
  }

  [CommandInfo("rhinocode.editor.testSearch", "Test Search", "Searches for term \"import\"")]
  class TestFindCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null)
      {
        // The search term is the fixed pattern "import", handed to rce.Codes.Find for the active
        // code. With no active code, nothing happens.
        var pattern = new Regex("import");
        rce.Codes.Find(code, pattern);
      }
    }
  }

  [CommandInfo("rhinocode.editor.testLightTheme", "Test Light Theme", "Sets the editor theme to light")]
  class TestLightThemeCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      // Sets ActiveTheme on rce.ActiveStyle to Light. The dark theme command below does the same
      // with Dark.
      rce.ActiveStyle.ActiveTheme = EditorTheme.Light;
    }
  }

  [CommandInfo("rhinocode.editor.testDarkTheme", "Test Dark Theme", "Sets the editor theme to dark")]
  class TestDarkThemeCommand : BaseTestCommand
  {
    public override void ExecuteWith(RCE rce)
    {
      rce.ActiveStyle.ActiveTheme = EditorTheme.Dark;
    }
  }

  [CommandInfo("rhinocode.editor.toggleCompletions", "Toggle Completions", "Enable or disable language auto-completions")]
  class ToggleCompletionsCommand : WithCodeCommand
  {
    public ToggleCompletionsCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      // The toggle commands keep no state of their own; each one calls a single rce.Codes method
      // directly.
      rce.Codes.ToggleCompletion();
    }
  }

  [CommandInfo("rhinocode.editor.toggleDiagnostics", "Toggle Diagnostics", "Enable or disable language diagnostics (linting)")]
  class ToggleDiagnosticsCommand : WithCodeCommand
  {
    public ToggleDiagnosticsCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Codes.ToggleDiagnostics();
    }
  }

  [CommandInfo("rhinocode.editor.toggleMinimap", "Toggle Minimap", "Show or hide minimap")]
  class ToggleMiniMapCommand : WithCodeCommand
  {
    public ToggleMiniMapCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Codes.ToggleMiniMap();
    }
  }

  [CommandInfo("rhinocode.editor.toggleWhitespaces", "Toggle White Spaces", "Show or hide spaces and tabs")]
  class ToggleWhiteSpacesCommand : WithCodeCommand
  {
    public ToggleWhiteSpacesCommand() : base("DefaultButton.png") { }

    public override void ExecuteWith(RCE rce)
    {
      rce.Codes.ToggleWhiteSpaces();
    }
  }

  #endregion
}
