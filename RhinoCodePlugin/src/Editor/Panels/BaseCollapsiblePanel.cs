/*
 * Adds to BasePanel an abstract Collapsed state and an OnToggle event that subclasses implement.
 */
using System;

namespace RhinoCodePlugin.Editor.Panels
{
  internal abstract class BaseCollapsiblePanel : BasePanel
  {
    public BaseCollapsiblePanel(RCECommands cmds) : base(cmds) { }

    public abstract event EventHandler<PanelCollapseEventArgs> OnToggle;
    public abstract bool Collapsed { get; set; }
  }
}
