// Stand-in for the host application's SDK: the host's Eto controls and section interfaces that the
// Windows UI layer (005) styles, hosts or registers platform handlers for. Only what 005 sets or
// reads is here; the controls draw nothing of their own, and their platform handlers' interfaces
// hold no member, since 005 calls none.
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Controls
{
    /// <summary>
    /// A section of a collapsible panel, implemented in native code.
    /// </summary>
    public interface ICollapsibleSection
    {
        System.Drawing.Color BackgroundColor { get; }
        object ViewModel { get; }
    }

    public interface ICollapsibleSectionHolder
    {
        System.Drawing.Color BackgroundColor { get; set; }
    }

    public interface IHasCppImplementation
    {
        System.IntPtr CppPointer { get; }
    }

    public class DataSource
    {
        public class EventArgs : System.EventArgs
        {
        }
    }

    public class ViewportControl : Control
    {
        public interface IViewportControlHandler
        {
        }
    }

    public class EtoCollapsibleSection : Panel
    {
    }

    public class EtoCollapsibleSectionHolder : Panel
    {
        public class SectionContainer : Panel
        {
            public new interface IHandler
            {
            }
        }
    }

    public class NumericUpDownWithUnitParsing : NumericStepper
    {
        public Color NumericTextColor { get; set; }
    }

    public class Divider : Drawable
    {
        public Color Color { get; set; }
    }

    public class LabelSeparator : Drawable
    {
        public Color Color { get; set; }
    }

    public class ExpanderHeader : Panel
    {
        public Divider Divider { get; } = new Divider();
    }

    public class DynamicLabel : Label
    {
    }

    public class GroupBoxBorder : Panel
    {
    }

    public class HyperLink : LinkButton
    {
    }

    public class ImageButton : Drawable
    {
        public Brush HoverBrush { get; set; }
        public Pen HoverBorderPen { get; set; }
        public Pen HighlightBorderPen { get; set; }
        public Brush HighlightBrush { get; set; }
    }
}

namespace Rhino.UI.Forms
{
    public class ColorListDialog : Dialog
    {
        public new interface IHandler
        {
        }
    }
}
