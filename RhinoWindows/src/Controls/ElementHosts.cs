using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Eto.Forms;
using Rhino.UI.Controls;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// A WinForms control that gives a WPF element a native window, so that native dialogs can show
  /// it as a page. The element sits in a WpfHost, through which the element's logical parents lead
  /// back to this control.
  /// </summary>
  public class WpfElementHostBase : ElementHost
  {
    protected WpfElementHostBase(FrameworkElement element)
    {
      Child = new WpfHost(this) { Child = element };
    }

    /// <summary>
    /// The object the page came from: the page itself, or else its control.
    /// </summary>
    public object HostObject { get; set; }

    /// <summary>
    /// The hosted element, or null.
    /// </summary>
    public FrameworkElement Element => (Child as WpfHost)?.Child as FrameworkElement;

    public class WpfHost : Decorator
    {
      public WpfHost(WpfElementHostBase elementHost)
      {
        ElementHost = elementHost;
      }

      public WpfElementHostBase ElementHost { get; }
    }
  }

  public class WpfElementHost : WpfElementHostBase
  {
    public WpfElementHost(FrameworkElement element) : base(element)
    {
    }
  }

  /// <summary>
  /// Hosts an Eto control through the WPF element that Eto's WPF platform gives it.
  /// </summary>
  public class EtoElementHost : WpfElementHostBase
  {
    public EtoElementHost(Eto.Forms.Control control) : base(control.ToNative(true))
    {
    }
  }

  /// <summary>
  /// A hosted WPF element that native code shows as a collapsible section. Native code reports
  /// through the section hooks when it has created the section's native object and when the
  /// section's data changes; the section's view model is the element's data context.
  /// </summary>
  public class WpfCollapsibleSectionHost : WpfElementHostBase, ICollapsibleSection, IHasCppImplementation
  {
    public WpfCollapsibleSectionHost(FrameworkElement element) : base(element)
    {
    }

    public IntPtr CppPointer { get; private set; }

    public System.Drawing.Color BackgroundColor => BackColor;

    public object ViewModel => Element?.DataContext;

    public event EventHandler UnmangedPointerCreated;

    public event EventHandler<DataSource.EventArgs> DataChanged;

    internal void OnUnmanagedPointerCreated(IntPtr pointer)
    {
      CppPointer = pointer;
      UnmangedPointerCreated?.Invoke(this, EventArgs.Empty);
    }

    internal void OnDataChanged()
    {
      DataChanged?.Invoke(this, new DataSource.EventArgs());
    }
  }
}
