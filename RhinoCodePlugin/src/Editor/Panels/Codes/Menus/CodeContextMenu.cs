/*
 * Context menu for a code document, built once from the shared command set. Each entry is looked
 * up by command type in cmds and turned into a menu item. Separators split the entries into four
 * groups: save and close, copy path and reveal, options and format, then rename and delete.
 */
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Menus;
using Eto.Forms;

namespace RhinoCodePlugin.Editor.Panels.Codes.Menus
{
  internal class CodeContextMenu : BaseContextMenu
  {
    public CodeContextMenu(RCECommands cmds) : base(cmds) { }

    /// <summary>
    /// Items appear in the order they are added here, so reordering these lines reorders the menu.
    /// </summary>
    protected override void InitContextMenu(RCECommands cmds)
    {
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
