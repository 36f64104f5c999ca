using Eto.Forms;
using Eto.Wpf.Forms;

using WpfBrushes = System.Windows.Media.Brushes;

namespace RhinoCodePlugin.Forms;

public abstract class BaseForm : Form
{
    /// <summary>
    /// <para>This function serves as the base constructor.</para>
    /// </summary>
    public BaseForm() : base()
    {
        // Owning the form to the main window keeps it above Rhino while allowing other
        // applications in front.
        Owner = Rhino.UI.RhinoEtoApp.MainWindow;
        Topmost = false;
    }
}
