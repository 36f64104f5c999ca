using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.UI;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// The panel that a dialog page is put in so that styles added to it reach only that page's
  /// controls. It keeps the page's minimum size, and gives controls the application's colours.
  /// </summary>
  public class HostPanel : Panel
  {
    public HostPanel(Panel page)
    {
      MinimumSize = page.MinimumSize;
    }

    public Eto.Drawing.Color GetPaintColor(PaintColor color)
    {
      return AppearanceSettings.GetPaintColor(color).ToEto();
    }
  }
}
