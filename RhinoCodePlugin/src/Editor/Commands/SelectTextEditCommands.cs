/*
 * Copy, Cut and Paste commands for the code editor. All three take their enabled state from
 * WithCodeCommand. When run, each only passes a label naming its action to rce.NotifyWIP. Each
 * also has a second constructor that accepts a different icon resource.
 */
using RhinoCodePlugin.Editor.Attributes;

using static RhinoCodePlugin.Editor.RCEState;

namespace RhinoCodePlugin.Editor.Commands
{
  [CommandInfo("rhinocode.editor.copySelected", "Copy", "Copy Selected Text")]
  class CopySelectedCommand : WithCodeCommand
  {
    public CopySelectedCommand() : base("DefaultButton.png") { }
    public CopySelectedCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Copy Selected Text:");
    }
  }

  [CommandInfo("rhinocode.editor.cutSelected", "Cut", "Cut Selected Text")]
  class CutSelectedCommand : WithCodeCommand
  {
    public CutSelectedCommand() : base("DefaultButton.png") { }
    public CutSelectedCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Cut Selected Text:");
    }
  }

  [CommandInfo("rhinocode.editor.pasteClipboard", "Paste", "Paste Clipboard Text")]
  class PasteClipboardCommand : WithCodeCommand
  {
    public PasteClipboardCommand() : base("DefaultButton.png") { }
    public PasteClipboardCommand(string iconResource) : base(iconResource) { }

    public override void ExecuteWith(RCE rce)
    {
      rce.NotifyWIP("Paste clipboard Text:");
    }
  }
}
