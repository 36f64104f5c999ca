// Stand-in for the third-party WPF control library whose icon button the Windows UI layer (RhinoWindows)
// creates at start so that the library and its styles are loaded. A compile stand-in: WPF does not
// run here.
namespace Xceed.Wpf.Toolkit
{
  public class IconButton : System.Windows.Controls.Button
  {
  }
}
