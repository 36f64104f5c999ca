/*
 * Deletes the workspace given in DeleteWorkspaceArgs by passing its id to the static
 * RCE.DeleteWorkspace, so the rce instance passed in goes unused. With no arguments the command
 * does nothing.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.deleteWorkspace", "Delete Workspace", "Delete selected workspace", Keys.None, false, false)]
  class DeleteWorkspaceCommand : WithEditorCommand, ICommandWithArgs<DeleteWorkspaceCommand.DeleteWorkspaceArgs>
  {
    public struct DeleteWorkspaceArgs
    {
      public Workspace TargetWorkspace { get; }

      public DeleteWorkspaceArgs(Workspace workspace)
      {
        TargetWorkspace = workspace;
      }
    }

    public DeleteWorkspaceCommand() : base("DeleteWorkspace.png") { }

    public DeleteWorkspaceArgs? Arguments { get; set; }

    public override void ExecuteWith(RCE rce)
    {
      // Only the workspace's Id is used here; the Workspace object itself is not touched.
      if (Arguments is not null) RCE.DeleteWorkspace(Arguments.Value.TargetWorkspace.Id);
    }

    /// <inheritdoc />
    public void Execute(DeleteWorkspaceArgs args)
    {
      // Runs the plain Execute inside an ArgsProvider scope built from this command and args.
      using (new ArgsProvider<DeleteWorkspaceArgs>(this, args))
      {
        Execute();
      }
    }
  }
}
