using System;
using RhinoWindows.Interop;
using WinFormsControl = System.Windows.Forms.Control;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// Routes native code's section events to the WPF section host whose window native code names.
  /// The delegates stay in static fields for the whole process, since native code keeps them.
  /// </summary>
  public static class HostedEtoCollapsibleSection
  {
    private static readonly UnsafeNativeMethods.SectionPointerCreatedCallback g_pointer_created = OnPointerCreated;
    private static readonly UnsafeNativeMethods.SectionDataChangedCallback g_data_changed = OnDataChanged;

    public static void SetCppHooks()
    {
      UnsafeNativeMethods.IRhinoUiSection_SetHooks(g_pointer_created, g_data_changed);
    }

    private static void OnPointerCreated(IntPtr hostWindow, IntPtr section)
    {
      (WinFormsControl.FromHandle(hostWindow) as WpfCollapsibleSectionHost)?.OnUnmanagedPointerCreated(section);
    }

    private static void OnDataChanged(IntPtr hostWindow)
    {
      (WinFormsControl.FromHandle(hostWindow) as WpfCollapsibleSectionHost)?.OnDataChanged();
    }
  }

  /// <summary>
  /// Gives a hosted page the background colour of the native section holder that shows it.
  /// </summary>
  public static class HostedEtoCollapsibleSectionHolder
  {
    private static readonly UnsafeNativeMethods.HolderBackgroundColorCallback g_background_color = OnBackgroundColor;

    public static void SetCppHooks()
    {
      UnsafeNativeMethods.IRhinoUiSectionHolder_SetHooks(g_background_color);
    }

    private static void OnBackgroundColor(IntPtr hostWindow, int argb)
    {
      if (WinFormsControl.FromHandle(hostWindow) is WpfElementHostBase host)
        host.BackColor = System.Drawing.Color.FromArgb(argb);
    }
  }
}
