/*
 * Event data holding a collapsed state fixed at construction.
 */
using System;

namespace RhinoCodePlugin.Editor.Panels
{
  internal sealed class PanelCollapseEventArgs : EventArgs
  {
    public PanelCollapseEventArgs(bool collapsed)
    {
      Collapsed = collapsed;
    }

    public bool Collapsed { get; }
  }
}
