// The floating-form style's window hook, which needs no WPF instance: it swallows one message and
// leaves every other to the window.
using System;
using RhinoWindows.Runtime;
using Xunit;

namespace RhinoWindows.Tests
{
  public class StyleTests
  {
    [Fact]
    public void FloatingFormHookHandlesOnlyItsMessageWithTheFlagSet()
    {
      bool handled = false;
      Assert.Equal(new IntPtr(1), EtoStyles.FloatingFormHook(IntPtr.Zero, 0x0375, new IntPtr(0x41), IntPtr.Zero, ref handled));
      Assert.True(handled);

      handled = false;
      Assert.Equal(IntPtr.Zero, EtoStyles.FloatingFormHook(IntPtr.Zero, 0x0375, new IntPtr(0x01), IntPtr.Zero, ref handled));
      Assert.Equal(IntPtr.Zero, EtoStyles.FloatingFormHook(IntPtr.Zero, 0x0005, new IntPtr(0x40), IntPtr.Zero, ref handled));
      Assert.False(handled);
    }
  }
}
