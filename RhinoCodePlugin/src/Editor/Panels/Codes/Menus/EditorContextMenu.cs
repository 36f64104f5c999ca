/*
 * Context menu for the editor text area. It opens with a clipboard group (cut, copy, paste) and
 * then repeats the code menu's groups in the same order: save and close, copy path and reveal,
 * options and format, rename and delete. Each entry is a command found by type in cmds and turned
 * into a menu item.
 */
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Menus;
using Eto.Forms;

namespace RhinoCodePlugin.Editor.Panels.Codes.Menus
{
  internal class EditorContextMenu : BaseContextMenu
  {
    public EditorContextMenu(RCECommands cmds) : base(cmds) { }

    protected override void InitContextMenu(RCECommands cmds)
    {
      Items.Add(cmds.Find<CutSelectedCommand>().CreateMenuItem());
      Items.Add(cmds.Find<CopySelectedCommand>().CreateMenuItem());
      Items.Add(cmds.Find<PasteClipboardCommand>().CreateMenuItem());
      Items.Add(new SeparatorMenuItem());

      // From here on the items match CodeContextMenu, so keep the two lists in step when changing
      // either one.
      Items.Add(cmds.Find<SaveCodeCommand>().CreateMenuItem());
      Items.Add(cmds.Find<CloseCodeCommand>().CreateMenuItem());
      Items.Add(new SeparatorMenuItem());

      Items.Add(cmds.Find<CopyCodePathCommand>().CreateMenuItem());
      Items.Add(cmds.Find<RevealCodeCommand>().CreateMenuItem());
      Items.Add(new SeparatorMenuItem());

      Items.Add(cmds.Find<CodeOptionsCommand>().CreateMenuItem());
      Items.Add(cmds.Find<FormatCodeCommand>().CreateMenuItem());
      Items.Add(new SeparatorMenuItem());

      Items.Add(cmds.Find<RenameCodeCommand>().CreateMenuItem());
      Items.Add(cmds.Find<DeleteCodeCommand>().CreateMenuItem());
    }
  }
}
