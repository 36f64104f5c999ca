/*
 * Renames a workspace given in RenameWorkspaceArgs, which pair the target workspace with its new
 * title. Execute(args) wraps the inherited Execute in an ArgsProvider scope that is disposed once
 * Execute returns. ExecuteWith then forwards the workspace id and the title to the static
 * RCE.RenameWorkspace.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.renameWorkspace", "Rename Workspace", "Rename selected workspace", Eto.Forms.Keys.None, false, false)]
  class RenameWorkspaceCommand : WithEditorCommand, ICommandWithArgs<RenameWorkspaceCommand.RenameWorkspaceArgs>
  {
    public RenameWorkspaceCommand() : base("EditWorkspace.png") { }

    public RenameWorkspaceArgs? Arguments { get; set; }

    public override void ExecuteWith(RCE rce)
    {
      // Without an Arguments value nothing is renamed. The title is forwarded exactly as given,
      // with no check here for empty or null text.
      if (Arguments is RenameWorkspaceArgs args)
      {
        var workspace = args.TargetWorkspace;
        RCE.RenameWorkspace(workspace.Id, args.NewTitle);
      }
    }

    public void Execute(RenameWorkspaceArgs args)
    {
      using (new ArgsProvider<RenameWorkspaceArgs>(this, args))
        Execute();
    }

    public readonly struct RenameWorkspaceArgs
    {
      public string NewTitle { get; }
      public Workspace TargetWorkspace { get; }

      public RenameWorkspaceArgs(Workspace workspace, string newTitle)
      {
        TargetWorkspace = workspace;
        NewTitle = newTitle;
      }
    }
  }
}
