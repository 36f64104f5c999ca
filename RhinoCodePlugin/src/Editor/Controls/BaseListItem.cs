/*
 * Panel used as a list entry, with a name, an icon sized to 20 by 20, and a selected look that
 * uses the system highlight color at half its alpha; setting any of these raises PropertyChanged.
 * Selectable items light up while the pointer is over them and raise Selected on mouse down.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;

namespace RhinoCodePlugin.Editor.Controls
{
  abstract class BaseListItem : Panel, INotifyPropertyChanged
  {
    public Size IconSize { get; } = new Size(20, 20);
    protected readonly Panel _imageContainer = new Panel();

    public BaseListItem() : this (true)
    { }

    public BaseListItem(bool selectable)
    {
      var color = new Color(SystemColors.Highlight);
      // Halving the float alpha turns an opaque highlight (1.0) into 0.5.
      color.A *= 0.5f;
      _selectedBackground = color;

      // Non-selectable items get no mouse handlers, so they never highlight on hover or raise
      // Selected on a click; code can still set IsSelected.
      if (!selectable) return;
      
      MouseDown += OnMouseDown;
      MouseEnter += OnMouseEnter;
      MouseLeave += OnMouseLeave;
    }

    Color _selectedBackground;

    string _name;
    public string Name
    {
      get => _name;
      set
      {
        _name = value;
        OnPropertyChanged();
      }
    }

    Image _image;
    public Image Image
    {
      get => _image;
      set
      {
        // Icons are resized to IconSize, while other image types are shown at their own size.
        if (value is Icon icon)
          _image = icon.WithSize(IconSize);
        else
          _image = value;

        _imageContainer.Content = _image;
        OnPropertyChanged();
      }
    }

    public bool IsSelected
    {
      // Selection is read back from the background color, so any other code that sets
      // BackgroundColor to the same color also makes the item read as selected.
      get => BackgroundColor == _selectedBackground;
      set
      {
        BackgroundColor = value ? _selectedBackground : Colors.Transparent;
        OnPropertyChanged();
      }
    }

    public event EventHandler Selected;

    public void OnSelected()
    {
      Selected?.Invoke(this, null);
    }

    protected virtual void OnMouseDown(object sender, MouseEventArgs e)
    {
      OnSelected();
    }

    protected virtual void OnMouseEnter(object sender, MouseEventArgs e)
    {
      IsSelected = true;
    }

    protected virtual void OnMouseLeave(object sender, MouseEventArgs e)
    {
      IsSelected = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void OnPropertyChanged([CallerMemberName]string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
