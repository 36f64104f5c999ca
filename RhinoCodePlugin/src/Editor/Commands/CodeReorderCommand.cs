/*
 * Moves an open code to a new place in the active state's code list through ReorderCode, passing
 * the target id and the before and after indices from CodeReorderArgs.
 */
using System;
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.reorderCode", "Reorder", "Reorder Active Code", Keys.None, true, false)]
  class CodeReorderCommand : WithInitCommand, ICommandWithArgs<CodeReorderCommand.CodeReorderArgs>
  {
    public struct CodeReorderArgs
    {
      public Guid TargetCodeId { get; }
      public int BeforeIndex { get; }
      public int AfterIndex { get; }

      public CodeReorderArgs(Guid id, int beforeIndex, int afterIndex)
      {
        TargetCodeId = id;
        BeforeIndex = beforeIndex;
        AfterIndex = afterIndex;
      }
    }

    public CodeReorderCommand() : base("DefaultButton.png") { }

    public CodeReorderArgs? Arguments { get; set; }

    public override void ExecuteWith(RCE rce)
    {
      // With no arguments the command does nothing; there is no fallback to the active code here.
      if (Arguments is not null)
      {
        var args = Arguments.Value;
        rce.ActiveState.ReorderCode(args.TargetCodeId, args.BeforeIndex, args.AfterIndex);
      }
    }

    /// <inheritdoc />
    public void Execute(CodeReorderArgs args)
    {
      // Runs the plain Execute inside an ArgsProvider scope built from this command and args.
      using (new ArgsProvider<CodeReorderArgs>(this, args))
      {
        Execute();
      }
    }
  }
}
