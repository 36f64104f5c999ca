/*
 * Runs the active code with its output and errors written to the editor consoles. Before a run,
 * packages may be restored on a worker thread while a UI timer flags the RestoringCode state. The
 * run itself moves the state to PlayingCode and back to EditingCode. A telemetry event carrying
 * the language id is sent after every attempted run, but not after a failed restore.
 */
using System.Threading.Tasks;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels;
using RhinoCodePlugin.Editor.Panels.Consoles;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using static RhinoCodePlugin.Editor.RCEState;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.runCode", "Run", "Run Active Code", Eto.Forms.Keys.R)]
  class RunCodeCommand : WithCodeCommand
  {
    public RunCodeCommand() : base("PlayButton.png") { }

    public async override void ExecuteWith(RCE rce)
    {
      var code = rce.ActiveState.ActiveCode;
      if (code is not null)
      {
        var restore_ok = true;
        // Restore happens only while RestoredStatus equals the default enum value. Any other
        // status skips straight to the run.
        if (code.RestoredStatus == default(Code.RestoreStatus))
        {
          restore_ok = await RestoreCode(rce, code);
        }

        if (!restore_ok)
        {
          // A restore failure is reported and the code is not run without its packages.
          rce.NotifyError("Error restoring packages");
          rce.ActiveState.CurrentState = State.EditingCode;
          return;
        }
        
        var result = RunCode(rce, code);

        // Only Running, SaveError and Error are reported. Any other result, such as Ran, passes
        // without a notice.
        switch (result)
        {
          case ExecResult.Running:
            rce.NotifyError("RhinoCode is already running a script");
            break;

          case ExecResult.SaveError:
            rce.NotifyError("Error occured saving script before execution");
            break;

          case ExecResult.Error:
            rce.NotifyError("Execution error");
            break;
        }
        Telemetry.SendAsync("run", code.Language.Id.Taxon.Id);
      }
      else rce.NotifyError("No active codes");
    }

    private static async Task<bool> RestoreCode(RCE rce, Code code)
    {
      // Eto's Interval is in seconds. A restore that finishes within 0.5 s stops the timer before
      // Elapsed fires, so the state never shows RestoringCode.
      UITimer tm = new()
      {
        Interval = 0.5
      };

      tm.Elapsed += (s, e) =>
      {
        rce.ActiveState.CurrentState = State.RestoringCode;
        rce.ShowOk("Restoring Packages");
      };
      tm.Start();

      // The restore runs on the thread pool, which keeps the UI thread free to fire the timer
      // while this method awaits.
      var restore_ok = await Task.Run(() => code.RestorePackages());

      tm.Stop();
      return restore_ok;
    }


    private static ExecResult RunCode(RCE rce, Code code)
    {
      rce.ActiveState.CurrentState = State.PlayingCode;
      rce.Consoles.ClearOutputs();
      ExecResult result;
      using (var std_outs = rce.Consoles.GetTerminalIO())
      using (var std_errs = rce.Consoles.GetTerminalErrorIO())
        result = code.Run(new ExecConfigs { AllowCaching = true, StandardOutput = std_outs, StandardError = std_errs });

      // The terminal tray is brought forward and expanded only when the run actually produced
      // output.
      if (rce.Consoles.HasOutput)
      {
        rce.Consoles.ActiveTray = ConsoleTray.Terminal;
        rce.Consoles.Collapsed = false;
      }

      rce.ActiveState.CurrentState = State.EditingCode;
      return result;
    }
  }
}
