/*
 * Shows standard output and error text in a read-only monospace text area. The text area sits
 * inside a scrollable, which sits on a drawable that paints a gradient with diagonal lines. Write
 * and WriteError append text on the UI thread and flag content for HasContent listeners.
 * WriteError also sets HasError. ClearContents empties the text and resets both flags. UpdateStyle
 * stores the theme and background colour that the painting reads.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using Rhino.Runtime.Code.Editing;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{

  [Style("rhino.runtime.code.editor.panels.consoles.trays.terminal")]
  internal class TerminalTray : BaseConsoleTray
  {
    bool _hasContent;
    // Created here, since InitPanel lays them out from the base constructor.
    readonly Drawable _background = new Drawable
    {
      Padding = new Padding(0, 5)
    };

    readonly TextArea _stdOut = new TextArea { ReadOnly = true, Font = new Font("Courier New", 9) };
    readonly Scrollable _container = new Scrollable();

    EditorTheme _theme;

    public TerminalTray(RCECommands cmds) : base(cmds)
    {
    }

    protected override void InitPanel(RCECommands cmds)
    {
      // We don't need a border for our std output...
      _stdOut.BackgroundColor = Colors.Transparent;
      // These casts assume the WPF platform handlers. They remove the native borders that the Eto
      // properties do not reach.
      var output = (System.Windows.Controls.TextBox)_stdOut.ToNative(false);
      output.BorderBrush = null;
      output.BorderThickness = new System.Windows.Thickness(0.0);

      // Or, for our scroll-view that proxies it...
      var scroller = (System.Windows.Controls.Border)_container.ToNative(false);
      scroller.BorderBrush = null;
      scroller.BorderThickness = new System.Windows.Thickness(0.0);

      // Build our stack!
      _container.Content = _stdOut;
      _background.Content = _container;
      _background.Paint += PaintBackground;

      Content = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _background
            }
          }
        }
      };

      // Keeps the scrollable the same size as the whole tray whenever the tray is resized.
      SizeChanged += TerminalSizeChanged;
    }

    void TerminalSizeChanged(object sender, System.EventArgs e)
    {
      _container.Size = Size;
    }

    public override void UpdateStyle(RCE rce)
    {
      var style = rce.ActiveStyle;

      // We have a special color for the terminal background...
      _theme = style.ActiveTheme;
      BackgroundColor = style.ConsolesTrayTerminalBackgroundColor;
      // Forces a repaint so the new theme and background colour show at once.
      _background.Invalidate();
    }

    void PaintBackground(object sender, PaintEventArgs e)
    {
      var window = FindParent<Form>();
      var screen = window.Screen;
      var isDark = _theme == EditorTheme.Dark;

      var backgroundColor = BackgroundColor;
      var accentColor = isDark ? Color.FromGrayscale(0.05f) : Colors.White;
      // The dark theme uses a near-black accent and faint grey lines. Any other theme uses white
      // with light grey lines.
      var backgroundLineColor = isDark ? Color.FromGrayscale(0.1f) : Color.FromGrayscale(0.92f);

      // Paint the panel's background gradient.
      using var gradientBrush = new LinearGradientBrush(
          backgroundColor,
          accentColor,
          new PointF(0, e.ClipRectangle.Height - 50),
          new PointF(0, e.ClipRectangle.Height));
      // The gradient is solid background colour down to 50 units above the bottom, then blends to
      // the accent colour at the bottom edge.
      e.Graphics.FillRectangle(
          gradientBrush,
          e.ClipRectangle
      );

      // Paint the shapes...
      for (float x = -e.ClipRectangle.Height; x < e.ClipRectangle.Width; x += 10.0f)
      {
        // Calculate the start and end points for the diagonal line:
        var start = new PointF(x, 0);
        // Each line runs at 45 degrees, one clip-height across and one down. With a 60-high,
        // 200-wide clip, x takes -60, -50, … 190, so lines that start left of the clip still cross
        // its left edge.
        var end = new PointF(
          x + e.ClipRectangle.Height,
          e.ClipRectangle.Height);

        // At a RealScale of 2 the width is 0.5 logical units, so each line draws one physical
        // pixel wide.
        using var linePen = new Pen(backgroundLineColor, 1.0f / screen.RealScale);
        e.Graphics.DrawLine(
          linePen,
          start,
          end
        );
      }
    }

    public override ConsoleTray TrayType => ConsoleTray.Terminal;

    public override string TrayIconName => "TerminalButton.png";

    public override bool HasContent => _hasContent;
    public bool HasError { get; private set; }

    public override void ClearContents()
    {
      _stdOut.Text = string.Empty;
      _hasContent = false;
      HasError = false;
      ContentUpdated();
    }

    void Write(string output, string box = "")
    {
      // Invoke runs the append on the UI thread, so writes can come from script threads.
      // RunIteration lets the UI handle pending events, so output shows while a long script is
      // still running.
      Application.Instance.Invoke(() =>
      {
        _stdOut.Text += output;
        _hasContent = true;
        ContentUpdated();
        Application.Instance.RunIteration();
      });
    }

    public void Write(string output)
    {
      Write(output, string.Empty);
    }

    public void WriteError(string output)
    {
      // Set before the text is written, so HasError is already true when ContentUpdated fires.
      HasError = true;
      Write(output, "ERROR ===============================================");
    }
  }
}
