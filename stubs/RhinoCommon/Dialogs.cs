// Stand-in for the host application's SDK: UI. No window can open here: a message box writes its
// title and text to standard output, and there is no main window.
using Eto.Forms;

namespace Rhino.UI
{
    public enum ShowMessageButton
    {
        OK
    }

    public enum ShowMessageIcon
    {
        Warning
    }

    public static class Dialogs
    {
        public static void ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            RhinoApp.WriteLine($"{title}: {message}");
        }
    }

    public static class RhinoEtoApp
    {
        public static Window MainWindow => null;
    }
}
