// Stand-in for the WPF platform helpers of Eto: ToNative, which gives the WPF element behind an Eto
// control. There is no WPF platform here (Eto has no platform package on this machine, and WPF
// does not run on Mono), so no Eto control has a WPF element behind it: ToNative throws
// NotSupportedException. It lives in namespace Eto.Forms, beside the controls it extends, because
// that is the one namespace all its callers import (the terminal tray imports no Eto.Wpf one).
using System;
using System.Windows;

namespace Eto.Forms
{
  public static class WpfHelpers
  {
    public static FrameworkElement ToNative(this Control control, bool attach)
    {
      throw new NotSupportedException($"{control.GetType().Name}.ToNative: no WPF platform here, so an Eto control has no WPF element.");
    }
  }
}
