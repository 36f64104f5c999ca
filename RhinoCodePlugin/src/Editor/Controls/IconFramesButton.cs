/*
 * Icon button that can play a frame animation from the active style's icon sequences, moving one
 * frame per timer tick, every 0.1 seconds by default. While it plays, entering switches to the
 * hover sequence and leaving switches back, and each switch shows a frame at once. Stopping brings
 * back the static default or highlighted icon. The frame lists are filled by UpdateStyle.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

using System;
using System.Collections.Generic;

namespace RhinoCodePlugin.Editor.Controls
{
  [Style("rhino.runtime.code.editor.generic.iconbutton")]
  class IconFramesButton : IconButton
  {
    readonly UITimer _timer = new UITimer();
    uint _frameIndex;
    List<Icon> _frames = new List<Icon>();
    protected List<Icon> DefaultFrames;
    protected List<Icon> HoverFrames;

    public IconFramesButton(string iconName) : base(iconName)
    {
      Interval = 0.1;
      _timer.Elapsed += ChangeAnimationFrame;
      // Both sequence lists are still null at this point, so the frame list stays empty; frames
      // appear only after UpdateStyle.
      updateFrames();
    }

    void ChangeAnimationFrame(object sender, EventArgs e)
    {
      // This guards against an empty frame list, for example when the style has no sequence for
      // this icon; a shorter sequence than the last one starts again from its first frame.
      if (_frameIndex >= _frames.Count)
      {
        _frameIndex = 0;
        return;
      }
      
      Image = _frames[(int)_frameIndex];
      // The index wraps after the last frame: with 4 frames it runs 0, 1, 2, 3, 0.
      _frameIndex++;

      if (_frameIndex >= _frames.Count)
        _frameIndex = 0;
    }

    public double Interval
    {
      get => _timer.Interval;
      set => _timer.Interval = value;
    }

    public bool Play
    {
      get => _timer.Started;
      set
      {
        if (value)
          _timer.Start();
        else
        {
          _timer.Stop();
          Image = Highlighted ? IconHighlighted : IconDefault;
        }
      }
    }
    
    void updateFrames(RCEStyle.ImageType imageType = RCEStyle.ImageType.Default)
    {
      var frames = imageType == RCEStyle.ImageType.Default ? DefaultFrames : HoverFrames;
      // A missing sequence keeps the frames already in use, so without a hover sequence, hovering
      // keeps playing the default frames.
      if (frames is null) return;

      _frames = frames;
    }

    public override void UpdateStyle(RCE rce)
    {
      base.UpdateStyle(rce);
      
      var activeStyle = rce.ActiveStyle;

      DefaultFrames = activeStyle.GetIconSequence(ImageResource, RCEStyle.ImageType.Default);
      HoverFrames = activeStyle.GetIconSequence(ImageResource, RCEStyle.ImageType.Hover);

      // Switches back to the default sequence even if the pointer is over the control at that
      // moment.
      updateFrames();
    }

    protected override void OnMouseLeave(object sender, MouseEventArgs e)
    {
      if(!Enabled) return;
      
      if (Play)
      {
        updateFrames();
        ChangeAnimationFrame(null, null);
        return;
      }

      base.OnMouseLeave(sender, e);
    }

    protected override void OnMouseEnter(object sender, MouseEventArgs e)
    {
      if (!Enabled) return;

      if (Play)
      {
        updateFrames(RCEStyle.ImageType.Hover);
        ChangeAnimationFrame(null, null);
        
        return;
      }

      base.OnMouseEnter(sender, e);
    }
  }
}
