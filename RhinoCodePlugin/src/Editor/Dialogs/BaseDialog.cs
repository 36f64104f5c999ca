/*
 * Base for dialogs: the constructor sets the owner, keeps the dialog topmost, applies the Style id
 * from a StyleAttribute declared on the concrete class, then calls InitDialog.
 */
using System.Linq;
using System.Reflection;

using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Dialogs
{
  /// <summary>
  /// Base class for dialogs.
  /// </summary>
  abstract class BaseDialog : Dialog
  {
    protected abstract void InitDialog();

    public BaseDialog(Form owner)
    {
      Owner = owner;
      Topmost = true;

      if (GetType().
        GetCustomAttributes(typeof(StyleAttribute), false).
        FirstOrDefault() is StyleAttribute controlStyle)
      {
        Style = controlStyle.StyleId;
      }

      // InitDialog runs before any subclass constructor body, so fields the subclass sets in its
      // constructor are still unset here.
      InitDialog();
    }
  }
}
