using Eto.Forms;
using System.Linq;
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels
{
  internal abstract class BasePanel : Panel, IStyledControl
  {
    public BasePanel(RCECommands cmds)
    {
      // The Style attribute, when present, sets the style id before InitPanel runs. InitPanel runs
      // from this base constructor: after the subclass field initialisers, but before the subclass
      // constructor body.
      if (GetType().GetCustomAttributes(typeof(StyleAttribute), false).FirstOrDefault() is StyleAttribute style)
        Style = style.StyleId;

      InitPanel(cmds);
    }

    protected abstract void InitPanel(RCECommands cmds);

    public virtual void UpdateStyle(RCE rce)
    {
      // Children can do their own thing...
    }
  }
}
