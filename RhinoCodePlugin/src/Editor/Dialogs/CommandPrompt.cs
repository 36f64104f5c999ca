/*
 * A command prompt over all BaseCommand types, using its generic base's filtering.
 */
namespace RhinoCodePlugin.Editor.Dialogs
{
  class CommandPrompt : CommandPrompt<Commands.BaseCommand>
  {
    public CommandPrompt(RCE owner) : base(owner)
    {
    }
  }
}
