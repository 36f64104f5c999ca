/*
 * A list row for the prompt that lays out the inherited image container and a title label side by
 * side, with the label text bound to Name.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using RhinoCodePlugin.Editor.Controls;

namespace RhinoCodePlugin.Editor.Dialogs
{
  class BasePromptItem : BaseListItem
  {
    readonly Label _title;

    public BasePromptItem()
    {
      _title = new Label();
      _title.Bind(t => t.Text, this, i => i.Name);
      // One-way binding from Enabled to the label colour: enabled items use ControlText and
      // disabled ones use DisabledText.
      _title.Bind<bool>(Binding.Delegate<Label, bool>(null, (l, e) =>
      {
        l.TextColor = e? SystemColors.ControlText : SystemColors.DisabledText;
      }), Binding.Property<BasePromptItem, bool>(this, i => i.Enabled), DualBindingMode.OneWay);

      Content = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        Items = 
        { 
          _imageContainer,
          _title
        },
      };
    }
  }
}
