/*
 * Browser panel that holds explorer, search and help trays and reports changes to its collapsed
 * state to listeners through OnToggle.
 */
using System;
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels;

[Style("rhino.runtime.code.editor.panels.browsers")]
class BrowsersPanel : BaseCollapsiblePanel
{
  #region Props
  public Browsers.Trays.Explorer Explorer { get; }
  public Browsers.Trays.Search Search { get; }
  public Browsers.Trays.Help Help { get; }
  #endregion

  bool _collapsed;

  public override event EventHandler<PanelCollapseEventArgs> OnToggle;
  public override bool Collapsed
  {
    get => _collapsed;
    set
    {
      // Only a real change raises OnToggle, so assigning the current value again (starting from
      // false) notifies nobody; the event carries the new state.
      if (value != _collapsed)
      {
        _collapsed = value;
        OnToggle?.Invoke(this, new PanelCollapseEventArgs(_collapsed));
      }
    }
  }

  public BrowsersPanel(RCECommands cmds)
    : base(cmds)
  { }

  protected override void InitPanel(RCECommands cmds)
  {
  }
}
