/*
 * Layout that paints a dark violet box crossed by two lines, with its current size written as
 * text, and can hold a client control placed 50 pixels from the left. On each resize the canvas
 * fills the layout, and the client takes the layout's height but keeps its own width.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace RhinoCodePlugin.Editor.Controls
{
  class PlaceHolder : PixelLayout
  {
    Drawable Canvas { get; }
    Control Client { get; }

    public PlaceHolder()
    {
      Canvas = new Drawable();
      Canvas.Paint += OnPainted;

      Add(Canvas, 0, 0);

      SizeChanged += OnPlaceHolderSizeChanged;
    }

    public PlaceHolder(Control client) : this ()
    {
      Client = client;
      Add(client, 50, 0);
    }

    void OnPainted(object sender, PaintEventArgs e)
    {
      var graphics = e.Graphics;
      var rect = e.ClipRectangle;
      graphics.Clear(Brushes.DarkViolet);
      graphics.DrawLine(Colors.Violet, rect.TopLeft, rect.BottomRight);
      graphics.DrawLine(Colors.Violet, rect.TopRight, rect.BottomLeft);

      // The text shows the whole layout's size, not the size of the clipped area being painted.
      graphics.DrawText(SystemFonts.Default(), Brushes.Violet, new PointF(10, 10), $"{Size.Width} x {Size.Height}");
    }


    void OnPlaceHolderSizeChanged(object sender, EventArgs e)
    {
      Canvas.Size = Size;
      if (Client is not null)
      {
        Client.Size = new (Client.Size.Width, Size.Height);
      }
    }
  }
}
