/*
 * Base for context menus: applies the Style id from a StyleAttribute on the concrete class, then
 * calls InitContextMenu with the commands. Because inherit is false, an attribute on a base class
 * is ignored.
 */
using System.Linq;
using System.Reflection;

using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Menus
{
  /// <summary>
  /// Base class for context menus.
  /// </summary>
  abstract class BaseContextMenu : ContextMenu
  {
    protected abstract void InitContextMenu(RCECommands cmds);

    public BaseContextMenu(RCECommands cmds)
    {
      if (GetType().
        GetCustomAttributes(typeof(StyleAttribute), false).
        FirstOrDefault() is StyleAttribute controlStyle)
      {
        Style = controlStyle.StyleId;
      }

      InitContextMenu(cmds);
    }
  }
}
