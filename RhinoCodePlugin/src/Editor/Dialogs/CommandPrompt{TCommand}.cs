/*
 * A prompt whose items are the editor's enabled, public active commands of type TCommand.
 */
using System.Linq;

using RhinoCodePlugin.Editor.Commands;

namespace RhinoCodePlugin.Editor.Dialogs
{
  class CommandPrompt<TCommand> : BasePrompt
    where TCommand : BaseCommand
  {
    public CommandPrompt(RCE owner) : base(owner)
    {
      // The query is deferred, so each enumeration of Commands checks Enabled again and calls
      // CreateListItem again.
      Commands = owner.ActiveCommands.OfType<TCommand>().
        Where(c => c.Enabled && c.IsPublicCommand).
        Select(c => c.CreateListItem<BasePromptItem>());
    }
  }
}
