/*
 * Switches the editor to a given workspace. Callers pass the target through
 * Execute(OpenWorkspaceArgs), which runs the inherited Execute inside an ArgsProvider scope that
 * is disposed right after. ExecuteWith then reads the workspace id from Arguments and hands it to
 * rce.ChangeWorkspace.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.openWorkspace", "Open Workspace", "Open selected workspace", Eto.Forms.Keys.None, false, false)]
  class OpenWorkspaceCommand : WithEditorCommand, ICommandWithArgs<OpenWorkspaceCommand.OpenWorkspaceArgs>
  {
    public OpenWorkspaceCommand() : base("OpenButton.png") { }

    public OpenWorkspaceArgs? Arguments { get; set; }

    public override void ExecuteWith(RCE rce)
    {
      // When Arguments has no value, the command does nothing.
      if (Arguments is OpenWorkspaceArgs args)
      {
        var workspace = args.TargetWorkspace;
        rce.ChangeWorkspace(workspace.Id);
      }
    }

    public void Execute(OpenWorkspaceArgs args)
    {
      using (new ArgsProvider<OpenWorkspaceArgs>(this, args))
        Execute();
    }

    public readonly struct OpenWorkspaceArgs
    {
      public Workspace TargetWorkspace { get; }

      public OpenWorkspaceArgs(Workspace workspace) => TargetWorkspace = workspace;
    }
  }
}
