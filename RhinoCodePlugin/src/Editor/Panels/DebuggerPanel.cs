/*
 * Declares a debugger panel whose constructor only passes the commands to the base and whose
 * initialization adds no controls.
 */
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;

namespace RhinoCodePlugin.Editor.Panels
{
  #region DebuggerPanel

  [Style("rhino.runtime.code.editor.panels.debugger")]
  internal class DebuggerPanel : BasePanel
  {
    #region Constructor

    public DebuggerPanel(RCECommands cmds) : base(cmds)
    {

    }
    #endregion
    #region Code

    protected override void InitPanel(RCECommands cmds)
    {

    }
    #endregion
  }
  #endregion
}
