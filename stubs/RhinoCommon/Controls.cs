// Stand-in for the host application's SDK: its Eto controls, section interfaces, the string and
// colour dialogs and the Eto conversions, as ConstraintsUI uses them and as RhinoWindows styles, hosts or registers
// platform handlers for them. These compile; no Eto platform is served here, so none of them can
// be created. Their platform handlers' interfaces hold no member, since RhinoWindows calls none.
using System;
using System.ComponentModel;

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

    public class ImageButton : Button
    {
        public Brush HoverBrush { get; set; }
        public Pen HoverBorderPen { get; set; }
        public Pen HighlightBorderPen { get; set; }
        public Brush HighlightBrush { get; set; }
    }

    public class AddButtonEx : Button
    {
    }

    public class CustomSplitter : Splitter
    {
    }

    public enum NumericUpDownWithUnitParsingUpdateMode
    {
        LostFocus,
        TextChanged
    }

    public class NumericUpDownWithUnitParsing : NumericStepper
    {
        public NumericUpDownWithUnitParsing(bool parseUnits)
        {
        }

        public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }

        public string Suffix { get; set; }

        public Color NumericTextColor { get; set; }
    }

    /// <summary>
    /// A slider with one value (or two) between a minimum and a maximum.
    /// </summary>
    public class Slider : Drawable, INotifyPropertyChanged
    {
        public Slider(Control owner, bool twoValues)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool MultipleValues { get; set; }
        public int Decimals { get; set; }
        public bool DrawTextLabels { get; set; }

        public double? Value1 { get; set; }

        /// <summary>
        /// The range the slider's track shows; nothing is drawn here.
        /// </summary>
        public void SetMinMax(double minimum, double maximum)
        {
        }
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

    /// <summary>
    /// A dialog that asks for one line of text.
    /// </summary>
    public class StringBoxDialog : Dialog<bool>
    {
        public StringBoxDialog(string title, string message, bool allowEmpty)
        {
        }

        public string Value => null;
    }
}

namespace Rhino.UI
{
    public static partial class EtoExtensions
    {
        public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                return new Eto.Drawing.Bitmap(stream);
            }
        }
    }
}
