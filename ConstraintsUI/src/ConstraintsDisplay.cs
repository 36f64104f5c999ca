/*
 * Holds shared drawing settings and a conduit that draws in every viewport after the scene's
 * objects. The conduit first draws the item selected in the constraints panel when the panel is
 * visible. It then asks each constraint creation command the plug-in registers to draw its
 * feedback.
 */
using Rhino.Display;
using System.Drawing;

namespace ConstraintsUI
{
  static class ConstraintsDisplay
  {
    /// <summary>
    /// The item drawing code uses this both as curve thickness and as point size.
    /// </summary>
    public const int DrawSize = 6;

    /// <summary>
    /// Colors are given as 32-bit ARGB values.
    /// </summary>
    public static readonly Color[] ContrastColors = new Color[]
    {
      Color.FromArgb(unchecked((int)0xFFFFB300)),
      Color.FromArgb(unchecked((int)0xFF803E75)),
      Color.FromArgb(unchecked((int)0xFFFF6800)),
      Color.FromArgb(unchecked((int)0xFFA6BDD7)),
      Color.FromArgb(unchecked((int)0xFFC10020)),
      Color.FromArgb(unchecked((int)0xFFCEA262)),
      Color.FromArgb(unchecked((int)0xFF817066))
    };
  }

  class ConstraintsDisplayConduit : DisplayConduit
  {
    public ConstraintsDisplayConduit()
    {
      // Enabling the conduit in the constructor makes it draw as soon as it is created.
      Enabled = true;
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      // Without a document there is no panel or constraint set to look up.
      if (e.RhinoDoc == null)
        return;

      var panel = Rhino.UI.Panels.GetPanel<ConstraintsPanel>(e.RhinoDoc);
      bool panelVisible = Rhino.UI.Panels.IsPanelVisible(typeof(ConstraintsPanel), true);

      if (panel?.SelectedItem != null && panelVisible)
        panel.SelectedItem.Draw(e.Display, e.RhinoDoc);

      foreach(var cmd in ConstraintsUIPlugIn.Instance.GetCommands())
      {
        if (cmd is Commands.ConstraintsCreationCmd cc)
          cc.DrawFeedback(e.Display);
      }
    }
  }
}
