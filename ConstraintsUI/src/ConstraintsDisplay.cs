using Rhino.Display;
using System;
using System.Drawing;

namespace ConstraintsUI
{
  static class ConstraintsDisplay
  {
    /// <summary>
    /// Pixel width for curves and size for points in constraint highlights.
    /// </summary>
    public const int DrawSize = 6;

    /// <summary>
    /// Colors are given as 32-bit ARGB values; the round trip through bytes reinterprets each
    /// unsigned literal as the signed int that FromArgb expects.
    /// </summary>
    public static readonly Color[] ContrastColors = new Color[]
    {
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4294947584), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4286594677), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4294928384), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4289117655), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4290838560), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4291732066), 0)),
      Color.FromArgb(BitConverter.ToInt32(BitConverter.GetBytes(4286672998), 0))
    };
  }

  class ConstraintsDisplayConduit : DisplayConduit
  {
    public ConstraintsDisplayConduit()
    {
      Enabled = true;
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      // Drawing is skipped when the event has no document.
      if (e.RhinoDoc == null)
        return;

      var panel = Rhino.UI.Panels.GetPanel<ConstraintsPanel>(e.RhinoDoc);
      bool panelVisible = Rhino.UI.Panels.IsPanelVisible(typeof(ConstraintsPanel), true);

      // The selected tree item is drawn only while the panel is visible.
      if (panel?.SelectedItem != null && panelVisible)
        panel.SelectedItem.Draw(e.Display, e.RhinoDoc);

      // Every creation command draws its own feedback, whether or not it is running.
      foreach(var cmd in ConstraintsUIPlugIn.Instance.GetCommands())
      {
        if (cmd is Commands.ConstraintsCreationCmd cc)
          cc.DrawFeedback(e.Display);
      }
    }
  }
}
