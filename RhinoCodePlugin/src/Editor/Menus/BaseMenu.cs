/*
 * Base for menu bars: applies a StyleAttribute declared directly on the concrete class, then
 * builds the items through InitMenu, which runs before any subclass constructor body.
 */
using System.Linq;
using System.Reflection;

using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Menus
{
  /// <summary>
  /// Base class for menu bars.
  /// </summary>
  abstract class BaseMenu : MenuBar, IStyledControl, IStatedControl
  {
    protected abstract void InitMenu(RCECommands cmds);

    public BaseMenu(RCECommands cmds)
    {
      if (GetType().
        GetCustomAttributes(typeof(StyleAttribute), false).
        FirstOrDefault() is StyleAttribute controlStyle)
      {
        Style = controlStyle.StyleId;
      }

      InitMenu(cmds);
    }

    #region statedcontrol implementation

    /// <summary>
    /// Style and state updates do nothing by default; subclasses override the ones they need.
    /// </summary>
    public virtual void UpdateStyle(RCE rce)
    {
    }

    public virtual void UpdateState(RCE rce)
    {
    }

    #endregion statedcontrol implementation
  }
}
