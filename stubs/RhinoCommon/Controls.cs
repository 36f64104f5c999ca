// Stand-in for the host application's SDK: its Eto controls, the string dialog and the Eto
// conversions. These compile; no Eto platform is served here, so none of them can be created.
using System;
using System.ComponentModel;

using Eto.Forms;

namespace Rhino.UI.Controls
{
    public class ImageButton : Button
    {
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
    }

    /// <summary>
    /// A slider with one value (or two) between a minimum and a maximum.
    /// </summary>
    public class Slider : Drawable, INotifyPropertyChanged
    {
        double? _value1;

        public Slider(Control owner, bool twoValues)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool MultipleValues { get; set; }
        public int Decimals { get; set; }
        public bool DrawTextLabels { get; set; }

        public double? Value1
        {
            get => _value1;
            set
            {
                _value1 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value1)));
            }
        }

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
    /// <summary>
    /// A dialog that asks for one line of text.
    /// </summary>
    public class StringBoxDialog : Dialog<bool>
    {
        readonly TextBox _text = new TextBox();

        public StringBoxDialog(string title, string message, bool allowEmpty)
        {
            Title = title;
            var ok = new Button { Text = "OK" };
            ok.Click += (s, e) => Close(allowEmpty || !string.IsNullOrEmpty(_text.Text));
            Content = new TableLayout(new Label { Text = message }, _text, ok);
            DefaultButton = ok;
        }

        public string Value => _text.Text;
    }
}

namespace Rhino.UI
{
    public static class EtoExtensions
    {
        public static Eto.Drawing.Color ToEto(this System.Drawing.Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);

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
