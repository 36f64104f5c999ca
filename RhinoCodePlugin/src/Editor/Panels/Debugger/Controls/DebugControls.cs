/*
 * A panel styled through its Style attribute. InitPanel builds nothing, so the panel shows no
 * content.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;

namespace RhinoCodePlugin.Editor.Panels.Debugger.Controls
{
  [Style("rhino.runtime.code.editor.panels.debugger.controls.debugctrls")]
  internal class DebugControls : BasePanel
  {
    public DebugControls(RCECommands cmds) : base(cmds) { }

    protected override void InitPanel(RCECommands cmds)
    {
    }
  }
}
