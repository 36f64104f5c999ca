using Eto.Forms;
using System;

namespace RhinoCodePlugin.Editor.Attributes
{
  /// <summary>
  /// Attribute that provides configuration information about a <see cref="BaseCommand"/>.
  /// Once set the <see cref="BaseCommand"/> information can be accessed by its fields,
  /// and values can be created by it (<see cref="BaseCommand.CreateToolItem()"/>
  /// and <see cref="BaseCommand.CreateMenuItem()"/>).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  sealed class CommandInfoAttribute : Attribute
  {
    public CommandInfoAttribute(string id, string menuText, string tooltip, Keys shortcut = Keys.None, bool isPublic = true, bool isTest = false)
    {
      ID = id;
      MenuText = menuText;
      ToolTip = tooltip;
      // A non-empty shortcut always gets Control added, so declare only the key, e.g. Keys.N
      // becomes Control+N. Keys.None stays unmodified.
      if (shortcut != Keys.None) Shortcut = shortcut | Modifier;
      else Shortcut = shortcut;
      IsPublicCommand = isPublic;
      IsTestCommand = isTest;
    }

    /// <summary>
    /// This is the single modifier used for every declared shortcut, so changing it rebinds all
    /// commands at once.
    /// </summary>
    private static Keys Modifier { get; } = Keys.Control;
    public string ID { get; }
    public string MenuText { get; }
    public string ToolTip { get; }
    public Keys Shortcut { get; }
    public bool IsPublicCommand { get; }
    public bool IsTestCommand { get; }
  }
}
