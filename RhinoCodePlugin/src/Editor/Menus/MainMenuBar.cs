/*
 * Builds the editor's main menu bar from the command set, with six top-level menus that mix
 * commands found by type, separators and disabled entries. About and Quit items are also taken
 * from commands. Two File submenus, New By Language and Open By Language, hold one entry per
 * language-specific command. UpdateCommands rebuilds them whenever the editor's active commands
 * change, and their icons follow the generic New and Open commands through bindings.
 */
using System.Linq;

using Eto.Forms;

using RhinoCodePlugin.Editor.Commands;

namespace RhinoCodePlugin.Editor.Menus
{
  /// <summary>
  /// Main menu bar
  /// </summary>
  class MainMenuBar : BaseMenu, ICommandsControl
  {
    /// <summary>
    /// Created as fields so they exist when InitMenu runs from the base constructor; UpdateCommands
    /// replaces their contents.
    /// </summary>
    readonly ButtonMenuItem _newLangMenu = new ButtonMenuItem() { Text = "New By Language" };
    readonly ButtonMenuItem _openCodeMenu = new ButtonMenuItem() { Text = "Open By Language" };

    public MainMenuBar(RCECommands cmds) : base(cmds)
    {
      // Only Quit and the common system items (window close among them) are requested; About and
      // Quit are then bound to commands at the end of InitMenu.
      IncludeSystemItems = MenuBarSystemItems.Quit | MenuBarSystemItems.Common;
    }

    #region ICommandsControl interface

    /// <summary>
    /// The explicit interface entry point takes the commands from the editor and rebuilds both
    /// language submenus.
    /// </summary>
    void ICommandsControl.UpdateCommands(RCE rce)
    {
      UpdateCommands(rce.ActiveCommands);
    }

    public void UpdateCommands(RCECommands cmds)
    {
      // Each old entry's bindings are detached before the collection is cleared, so the removed
      // items stop following their commands.
      foreach (var item in _newLangMenu.Items)
      {
        item.Bindings.Unbind();
      }

      _newLangMenu.Items.Clear();

      foreach (var item in _openCodeMenu.Items)
      {
        item.Bindings.Unbind();
      }

      _openCodeMenu.Items.Clear();

      // Adds one entry, with order 0, for each NewCodeOfLanguageCommand found. With no such
      // commands the submenu stays empty.
      foreach (var item in cmds.OfType<NewCodeOfLanguageCommand>())
      {
        _newLangMenu.Items.Add(item, 0);
      }

      foreach (var item in cmds.OfType<OpenCodeOfLanguageCommand>())
      {
        _openCodeMenu.Items.Add(item, 0);
      }
    }

    #endregion ICommandsControl interface

    protected override void InitMenu(RCECommands cmds)
    {
      // The image is set once directly and then bound one-way, so later changes to the New
      // command's image also reach the submenu.
      _newLangMenu.Image = cmds.Find<NewCodeCommand>().Image;
      _newLangMenu.Bind(b => b.Image, cmds.Find<NewCodeCommand>(), c => c.Image, DualBindingMode.OneWay);

      _openCodeMenu.Image = cmds.Find<OpenCodeCommand>().Image;
      _openCodeMenu.Bind(b => b.Image, cmds.Find<OpenCodeCommand>(), c => c.Image, DualBindingMode.OneWay);

      // Fills the language submenus before they are placed into the File menu below.
      UpdateCommands(cmds);

      // Each command is looked up by type with Find<T> and placed directly in the menu, so the
      // entries appear in the order they are listed here.
      var c_File = new ButtonMenuItem
      {
        Text = "&File",
        Items =
        {
          cmds.Find<NewCodeCommand>(),
          _newLangMenu,
          cmds.Find<OpenCodeCommand>(),
          _openCodeMenu,
          new SeparatorMenuItem(),
          cmds.Find<CloseCodeCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<SaveCodeCommand>(),
          cmds.Find<SaveCodeAsCommand>(),
          cmds.Find<SaveAllCodesCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<PublishCodeCommand>(),
          cmds.Find<PrintCodeCommand>(),
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Recent Files", Enabled = false }
        }
      };

      // Entries created with Enabled = false get no click handler here and show greyed out.
      var c_Edit = new ButtonMenuItem
      {
        Text = "&Edit",
        Items =
        {
          new ButtonMenuItem{ Text = "Select All", Enabled = false },
          new ButtonMenuItem{ Text = "Selection", Enabled = false },
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Search", Enabled = false },
          new ButtonMenuItem{ Text = "Search and Replace", Enabled = false },
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Outlining", Enabled = false },
          cmds.Find<ClearTerminalCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<ToggleMiniMapCommand>(),
          cmds.Find<ToggleWhiteSpacesCommand>(),
          cmds.Find<ConvertIndentationToSpacesCommand>(),
          cmds.Find<ConvertIndentationToTabsCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<ToggleDiagnosticsCommand>(),
          cmds.Find<ToggleCompletionsCommand>(),
        }
      };

      var c_Run = new ButtonMenuItem
      {
        Text = "&Run",
        Items =
        {
          cmds.Find<RunCodeCommand>(),
          cmds.Find<RunForeverCodeCommand>(),
          cmds.Find<RunDebugCodeCommand>(),
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Continue", Enabled = false },
          new ButtonMenuItem{ Text = "Step Over", Enabled = false },
          new ButtonMenuItem{ Text = "Step Into", Enabled = false },
          new ButtonMenuItem{ Text = "Step Out", Enabled = false },
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Toggle Breakpoint", Enabled = false },
          new ButtonMenuItem{ Text = "Clear All Breakpoints", Enabled = false },
          new SeparatorMenuItem(),
          new ButtonMenuItem{ Text = "Stop Debug", Enabled = false },
        }
      };

      var c_Tools = new ButtonMenuItem
      {
        Text = "&Tools",
        Items =
        {
          cmds.Find<OpenCommandPromptCommand>(),
          cmds.Find<EditorOptionsCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<OpenRhinoCodeLogsCommand>(),
          cmds.Find<OpenRhinoCodeCache>(),
          cmds.Find<ResetCPythonRuntime>(),
        }
      };

      var c_Window = new ButtonMenuItem
      {
        Text = "&Window",
        Items =
        {
          cmds.Find<BrowserToggleCommand>(),
          cmds.Find<ConsoleToggleCommand>(),
          new SeparatorMenuItem(),
          cmds.Find<ToggleTerminalTrayCommand>(),
          cmds.Find<ToggleErrorsTrayCommand>(),
          cmds.Find<ToggleWarningsTrayCommand>(),
          cmds.Find<ToggleInfoTrayCommand>(),
        }
      };

      var c_Help = new ButtonMenuItem
      {
        Text = "&Help",
        Items =
        {
          new ButtonMenuItem{ Text = "Help Topics" }
        }
      };

      // The top-level menus appear in the order they are added: File, Edit, Run, Tools, Window,
      // Help.
      Items.Add(c_File);
      Items.Add(c_Edit);
      Items.Add(c_Run);
      Items.Add(c_Tools);
      Items.Add(c_Window);
      Items.Add(c_Help);

      // These are assigned to AboutItem and QuitItem instead of being added to Items, so Eto puts
      // them where the platform expects, such as the application menu on macOS.
      AboutItem = cmds.Find<AboutCommand>().CreateMenuItem();
      QuitItem = cmds.Find<QuitCommand>().CreateMenuItem();
    }
  }
}
