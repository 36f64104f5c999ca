/*
 * Square icon control that switches to hover and highlighted icons on pointer events and raises
 * Click on mouse up. While it is disabled, none of its mouse handlers change the image or raise
 * Click. Its ID is the icon resource's file name without the extension.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Editing;

using RhinoCodePlugin.Editor.Attributes;

using System;
using System.IO;

namespace RhinoCodePlugin.Editor.Controls
{
  [Style("rhino.runtime.code.editor.generic.iconbutton")]
  class IconButton : BaseImageView
  {
    public IconButton(string iconName) : base (iconName)
    {
      ID = Path.GetFileNameWithoutExtension(ImageResource);
      
      MouseUp += OnMouseUp;
      MouseEnter += OnMouseEnter;
      MouseLeave += OnMouseLeave;

      Small = false;
    }

    public override void UpdateStyle(RCE rce)
    {
      base.UpdateStyle(rce);

      // The size is applied only here, so a change to Small takes effect at the next style update.
      Width = Small ? RCEStyle.ButtonSizeSmall : RCEStyle.ButtonSize;
      Height = Width;
    }

    public bool Small { get; set; }

    public event EventHandler Click;

    protected virtual void OnMouseLeave(object sender, MouseEventArgs e)
    {
      if (!Enabled) return;
      Image = Highlighted ? IconHighlighted : IconDefault;
    }

    protected virtual void OnMouseEnter(object sender, MouseEventArgs e)
    {
      if (!Enabled) return;
      Image = Highlighted ? IconHoverHighlighted : IconHover;
    }

    void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (!Enabled) return;
      Click?.Invoke(sender, e);
    }
  }
}
