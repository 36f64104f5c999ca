// Stand-in for the WPF handler of the code editor control (Ed.Eto.Wpf), which the Windows UI layer
// (RhinoWindows) registers with Eto's WPF platform. A compile stand-in: no WPF platform runs here.
namespace Ed.Eto.Wpf
{
  public class EdHandler : Ed.IHandler
  {
  }
}
