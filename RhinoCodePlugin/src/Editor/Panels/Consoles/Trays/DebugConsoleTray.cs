/*
 * Debug tray that shows a fixed "Debug" label. HasContent has no setter and is never assigned, so
 * it is always false. ClearContents only raises the HasContent change notification.
 */
using RhinoCodePlugin.Editor.Attributes;
using Eto.Drawing;
using Eto.Forms;
using Ed.Eto.Drawing;
using RhinoCodePlugin.Editor.Controls;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  [Style("rhino.runtime.code.editor.panels.consoles.trays.debugconsole")]
  internal class DebugConsoleTray : BaseConsoleTray
  {
    public DebugConsoleTray(RCECommands cmds) : base(cmds) { }

    public override ConsoleTray TrayType => ConsoleTray.DebugConsole;

    public override string TrayIconName => "DebugButton.png";

    protected override void InitPanel(RCECommands cmds)
    {
      Content = new Label { Text = "Debug" };
    }

    public override bool HasContent { get; }

    public override void ClearContents()
    {
      ContentUpdated();
    }
  }
}
