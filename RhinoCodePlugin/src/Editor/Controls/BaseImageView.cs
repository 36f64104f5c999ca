/*
 * Image control that keeps four icons for one resource (default, hover, highlighted, and hover
 * plus highlighted) taken from the editor's active style. It shows the icon that matches its
 * highlighted and enabled state. The icon fields start as null, so nothing appears until
 * UpdateStyle has run. While disabled, it shows a faded copy of the default icon instead.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Editing;
using RhinoCodePlugin.Editor.Attributes;
using System;
using System.Linq;

namespace RhinoCodePlugin.Editor.Controls
{
  abstract class BaseImageView : ImageView, IStyledControl
  {
    protected string ImageResource;
    protected Icon IconDefault;
    protected Icon IconHover;
    protected Icon IconHighlighted;
    protected Icon IconHoverHighlighted;

    public BaseImageView(string imageResource)
    {
      ImageResource = imageResource;

      // Only a StyleAttribute declared on the concrete type itself counts, because inherited
      // attributes are not searched; the attribute's StyleId becomes the Eto style.
      if (GetType().GetCustomAttributes(typeof (StyleAttribute), false).FirstOrDefault() is StyleAttribute attr)
        Style = attr.StyleId;

      EnabledChanged += OnEnableChanged;
    }

    bool _highlighted;
    public bool Highlighted
    {
      get => _highlighted;
      set
      {
        _highlighted = value;
        // Setting this replaces the shown image even while the pointer is over the control; a
        // disabled control keeps its faded image.
        if (Enabled)
          Image = Highlighted ? IconHighlighted : IconDefault;
      }
    }

    public virtual void UpdateStyle(RCE rce)
    {
      var activeStyle = rce.ActiveStyle;

      IconDefault = activeStyle.GetIcon(ImageResource, RCEStyle.ImageType.Default);
      IconHover = activeStyle.GetIcon(ImageResource, RCEStyle.ImageType.Hover);
      IconHighlighted = activeStyle.GetIcon(ImageResource, RCEStyle.ImageType.Highlighted);
      IconHoverHighlighted =
        activeStyle.GetIcon(ImageResource, RCEStyle.ImageType.Hover | RCEStyle.ImageType.Highlighted);

      UpdateIcons();
    }

    void OnEnableChanged(object sender, EventArgs e)
    {
      UpdateIcons();
    }
    
    void UpdateIcons()
    {
      if (Enabled)
      {
        Image = Highlighted ? IconHighlighted : IconDefault;
      }
      else if (IconDefault is not null)
      {
        var iconSize = IconDefault.Size;
        using var bitmap = new Bitmap(IconDefault);
        var grayImage = new Bitmap(iconSize, PixelFormat.Format32bppRgba);
        for (var x = 0; x < iconSize.Width; x++)
        {
          for (var y = 0; y < iconSize.Height; y++)
          {
            var pixel = bitmap.GetPixel(x, y);
            // Each pixel keeps its color, and its alpha byte is divided by three with integer
            // division, so an opaque 255 becomes 85 and 1 becomes 0.
            pixel.Ab /= 3;
            grayImage.SetPixel(x, y, pixel);
          }
        }

        Image = grayImage;
      }
    }
  }
}
