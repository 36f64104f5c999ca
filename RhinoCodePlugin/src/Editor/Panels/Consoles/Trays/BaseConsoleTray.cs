/*
 * Common contract for console trays. Each tray names its tray type and icon and reports whether it
 * has content. ContentUpdated raises PropertyChanged for HasContent so listeners re-read it after
 * any change.
 */
using System.ComponentModel;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  internal abstract class BaseConsoleTray : BasePanel, INotifyPropertyChanged
  {
    public BaseConsoleTray(RCECommands cmds) : base(cmds) { }

    public abstract ConsoleTray TrayType { get; }
    public abstract string TrayIconName { get; }
    public abstract bool HasContent { get; }
    public abstract void ClearContents();
    public event PropertyChangedEventHandler PropertyChanged;

    protected void ContentUpdated()
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasContent)));
    }
  }
}
