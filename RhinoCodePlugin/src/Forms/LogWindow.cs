/*
 * Shows the Rhino code log in one read-only text window. Open reuses the live instance or creates
 * it. The constructor loads the existing log and subscribes to new messages, Closing unsubscribes,
 * and Closed clears the instance so the next Open builds a new window.
 */
using System.ComponentModel;

using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Logging;
using Eto.Wpf.Forms;
using Eto.Drawing;
using WpfBrushes = System.Windows.Media.Brushes;
using Rhino;

namespace RhinoCodePlugin.Forms;

class LogWindow : BaseForm
{
    /// <summary>
    /// Set by Open and cleared on Closed.
    /// </summary>
    static LogWindow s_instance;

    readonly TextArea _logText;

    public static void Open()
    {
        if (s_instance is not null)
        {
            s_instance.BringToFront();
            return;
        }

        s_instance = new LogWindow();
        s_instance.Show();
    }

    private LogWindow() : base()
    {
        _logText = new TextArea
        {
            ReadOnly = true,
            Font = new Eto.Drawing.Font("Courier New", 9.0f)
        };

        var wpfControl = (System.Windows.Controls.TextBox)_logText.ToNative(false);
        wpfControl.BorderBrush = null;
        wpfControl.BorderThickness = new System.Windows.Thickness(0.0);

        _logText.Text = RhinoCode.Logger.Read();

        // Width is two thirds of the working area, e.g. 1920 gives 1280; height stays 500.
        Size = new Size((int)(Screen.WorkingArea.Width * 2.0f / 3.0f), 500);
        Resizable = true;

        Content = _logText;

        // We need this here otherwise the close is triggered.
        // Also the resulting menu looks clipped.
        Menu = new MenuBar();

        RhinoCode.Logger.MessageLogged += LogWritten;

        Closing += LogWindowClosing;
        Closed += LogWindowClosed;
    }

    private void LogWindowClosing(object sender, CancelEventArgs e)
    {
        RhinoCode.Logger.MessageLogged -= LogWritten;
    }

    private void LogWindowClosed(object sender, System.EventArgs e)
    {
        s_instance = null;
    }

    private void LogWritten(object sender, LoggerWriteEventArgs e)
    {
        // Invoke runs the append on the UI thread, then the caret moves to the end so the latest
        // message shows.
        Application.Instance.Invoke(() =>
        {
            _logText.Text += e.FormattedMessage;
            _logText.CaretIndex = _logText.Text.Length;
        });
    }
}
