/*
 * Scrollable vertical list whose items are the controls of one StackLayout. The nested collection
 * is a typed view over that layout's items, so adding or removing through Items changes what is
 * shown. Setting SelectedIndex clamps the value into range and marks only the matching enabled
 * item as selected. Hovering over the item area turns the cursor into a pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;

namespace RhinoCodePlugin.Editor.Controls
{
  class BaseListBox<TListItem> : Scrollable where TListItem : BaseListItem
  {
    readonly StackLayout _itemsContainer = new StackLayout();
    readonly BaseListBoxItemCollection _items;

    public BaseListBox()
    {
      Border = BorderType.Bezel;

      _items = new BaseListBoxItemCollection { Parent = _itemsContainer };

      _itemsContainer.MouseEnter += OnMouseEnter;
      _itemsContainer.MouseLeave += OnMouseLeave;

      Content = _itemsContainer;
    }
    
    int _index = -1;
    public int SelectedIndex
    {
      get => _index;
      set
      {
        _index = value;

        // Clamping happens before the loop: -5 becomes 0, and 7 in a 3-item list becomes 2. On an
        // empty list, any value of 0 or more ends as -1, while -1 ends as 0.
        if (_index <= -1) _index = 0;
        else if (_index >= Count) _index = Count - 1;
        
        _itemsContainer.SuspendLayout();
        
        for (var i = 0; i < Count; i++)
        {
          var item = (TListItem)_itemsContainer.Items[i].Control;
          // Disabled items keep whatever IsSelected value they already had.
          if (item.Enabled)
            item.IsSelected = i == _index;
        }

        _itemsContainer.ResumeLayout();
      }
    }

    public int Count => _itemsContainer.Items.Count;

    public BaseListBoxItemCollection Items => _items;
    
    /// <summary>
    /// Returns null when the stored index is outside the current items. This can happen after
    /// removals, because Remove and Clear do not adjust the index.
    /// </summary>
    public TListItem SelectedItem => _index > -1 && _index < _itemsContainer.Items.Count
      ? (TListItem)_itemsContainer.Items[_index].Control
      : default;

    void OnMouseEnter(object sender, MouseEventArgs e)
    {
      Cursor = Cursors.Pointer;
    }

    void OnMouseLeave(object sender, MouseEventArgs e)
    {
      Cursor = Cursors.Default;
    }

    public class BaseListBoxItemCollection : IEnumerable<TListItem>
    {
      public StackLayout Parent { get; set; }

      public int Count => Parent.Items.Count;
      
      public void Add(TListItem item)
      {
        Parent.Items.Add(item);
      }

      public void Remove(TListItem item)
      {
        Parent.Items.Remove(item);
      }

      public void Clear()
      {
        Parent.Items.Clear();
      }

      public bool Contains(TListItem item)
      {
        return Parent.Items.Contains(item);
      }

      public TListItem this[int index] => (TListItem) Parent.Items[index].Control;

      public IEnumerator<TListItem> GetEnumerator()
      {
        return Parent.Items.Select(i => (TListItem)i.Control).GetEnumerator();
      }

      /// <summary>
      /// The non-generic enumerator yields the layout's raw items, not the cast item controls.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return Parent.Items.GetEnumerator();
      }
    }
  }
}
