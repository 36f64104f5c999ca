// Stand-in for the host's WPF handlers of its Eto controls, which the Windows UI layer (RhinoWindows)
// registers with Eto's WPF platform and styles. The colour picker and the expander are Eto's own
// themed handlers; the others hold only what RhinoWindows sets. A compile stand-in: no WPF platform runs here.
// Each is in the namespace where its callers find it.
using Eto.Drawing;
using Eto.Forms;
using Eto.Forms.ThemedControls;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace RhinoWindows.Forms.Controls
{
  public class EtoColorPickerHandler : ThemedColorPickerHandler
  {
  }

  public class EtoRichTextAreaHandler : Eto.Wpf.Forms.Controls.RichTextAreaHandler
  {
  }

  public class EtoColorListDialogHandler : ColorListDialog.IHandler
  {
  }

  public class ViewportControlHandler : ViewportControl.IViewportControlHandler
  {
  }
}

namespace Rhino.UI.Controls
{
  public class EtoExpanderHandler : ThemedExpanderHandler
  {
    public Divider Divider { get; } = new Divider();
  }

  public class CollapsibleSectionContainerHandler : EtoCollapsibleSectionHolder.SectionContainer.IHandler
  {
    public Color BackgroundColor { get; set; }

    public Control Header { get; set; }
  }
}
