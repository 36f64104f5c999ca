// Stand-in for Eto's WPF platform and the handlers of it that the Windows UI layer (RhinoWindows) styles,
// registers or reads. No WPF platform runs here (Eto serves no platform package, and WPF does not
// run on Mono): each handler is a widget handler over its WPF element with only the members that
// RhinoWindows calls, and nothing here is created unless a WPF application runs.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Eto;
using Eto.Forms;
using Microsoft.Web.WebView2.Core;

namespace Eto.Wpf
{
  public class Platform : Eto.Platform
  {
    public override string ID => "Wpf";
  }
}

namespace Eto.Wpf.Drawing
{
  public static class FontHandler
  {
    /// <summary>
    /// Whether font lists show the bold and italic faces that WPF simulates.
    /// </summary>
    public static bool ShowSimulatedFonts { get; set; }
  }
}

namespace Eto.Wpf.Forms
{
  public interface IWpfFrameworkElement
  {
    System.Windows.FrameworkElement ContainerControl { get; }
  }

  public class FormHandler : WidgetHandler<System.Windows.Window, Form, Form.ICallback>
  {
  }

  public class DialogHandler : WidgetHandler<System.Windows.Window, Dialog, Dialog.ICallback>
  {
  }

  public class FloatingFormHandler : WidgetHandler<System.Windows.Window, FloatingForm, FloatingForm.ICallback>
  {
    /// <summary>
    /// The window's Win32 handle.
    /// </summary>
    public override IntPtr NativeHandle => new System.Windows.Interop.WindowInteropHelper(Control).Handle;
  }

  public class ApplicationHandler : WidgetHandler<System.Windows.Application, Application, Application.ICallback>
  {
    public static ApplicationHandler Instance { get; private set; }

    public ApplicationHandler()
    {
      Instance = this;
    }

    /// <summary>
    /// Whether the application is the active one; the host sets it when its main window is
    /// activated or deactivated.
    /// </summary>
    public bool IsActive { get; set; }
  }
}

namespace Eto.Wpf.Forms.Menu
{
  /// <summary>
  /// The menu handlers' namespace, which RhinoWindows imports but uses nothing from.
  /// </summary>
  public static class WpfMenu
  {
  }
}

namespace Eto.Wpf.CustomControls
{
  /// <summary>
  /// The custom WPF controls' namespace, which RhinoWindows imports but uses nothing from.
  /// </summary>
  public static class WpfCustomControls
  {
  }
}

namespace Eto.Wpf.Forms.Cells
{
  public class TextBoxCellHandler : WidgetHandler<System.Windows.Controls.DataGridTextColumn, TextBoxCell, Cell.ICallback>
  {
    /// <summary>
    /// Whether a cell's text is selected by the mouse only, so that a drag over the cells does not
    /// start an edit.
    /// </summary>
    public bool UseMouseSelectionOnly { get; set; }
  }

  public class ImageTextCellHandler : WidgetHandler<System.Windows.Controls.DataGridTemplateColumn, ImageTextCell, Cell.ICallback>
  {
    public bool UseMouseSelectionOnly { get; set; }
  }
}

namespace Eto.Wpf.Forms.Controls
{
  public class LabelHandler : WidgetHandler<System.Windows.Controls.Label, Label, Label.ICallback>
  {
    public VerticalAlignment VerticalAlignment { get; set; }

    public TextAlignment TextAlignment { get; set; }
  }

  public class ToggleButtonHandler : WidgetHandler<System.Windows.Controls.Primitives.ToggleButton, ToggleButton, ToggleButton.ICallback>
  {
  }

  /// <summary>
  /// The WPF up-down box behind a numeric stepper; its text box is a part of its template.
  /// </summary>
  public class EtoNumericUpDown : System.Windows.Controls.Control
  {
    public System.Windows.Controls.TextBox TextBox => GetTemplateChild("PART_TextBox") as System.Windows.Controls.TextBox;
  }

  public class NumericStepperHandler : WidgetHandler<EtoNumericUpDown, NumericStepper, NumericStepper.ICallback>
  {
    /// <summary>
    /// The culture that typed values are parsed and shown with.
    /// </summary>
    public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

    public int MaximumDecimalPlaces { get; set; }
  }

  /// <summary>
  /// The WPF spinner (a text box with decrease and increase buttons in its template) that Eto's
  /// WPF platform puts behind spinning numeric controls.
  /// </summary>
  public class EtoButtonSpinner : System.Windows.Controls.ContentControl
  {
  }

  public class WebView2Handler : WidgetHandler<System.Windows.FrameworkElement, WebView, WebView.ICallback>
  {
    /// <summary>
    /// Gives the WebView2 environment that every new web view is created in.
    /// </summary>
    public static Func<Task<CoreWebView2Environment>> GetCoreWebView2Environment { get; set; }
  }
}
