/*
 * An empty browser tray panel tagged with the help style id; its InitPanel adds no controls.
 */
using Eto.Forms;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels.Browsers.Trays
{
  [Style("rhino.runtime.code.editor.panels.browsers.trays.help")]
  class Help : BasePanel
  {
    public Help(RCECommands cmds) : base(cmds)
    {
    }

    protected override void InitPanel(RCECommands cmds)
    {
    }
  }
}
