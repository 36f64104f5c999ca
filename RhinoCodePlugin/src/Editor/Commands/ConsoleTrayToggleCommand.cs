/*
 * Base for commands bound to one console tray: each run expands the consoles panel and makes its
 * tray active, so running one again leaves the panel open.
 */
using RhinoCodePlugin.Editor.Panels;

namespace RhinoCodePlugin.Editor.Commands
{
  abstract class ConsoleTrayToggleCommand : WithCodeCommand
  {
    public ConsoleTray Tray { get; }

    public ConsoleTrayToggleCommand(ConsoleTray tray) : base() { Tray = tray; }
    public ConsoleTrayToggleCommand(ConsoleTray tray, string iconResource) : base(iconResource) { Tray = tray; }

    public override void ExecuteWith(RCE rce)
    {
      rce.Consoles.Collapsed = false;
      rce.Consoles.ActiveTray = Tray;
    }
  }
}
