using Eto.Drawing;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Controls;
using RhinoCodePlugin.Editor.Dialogs;
using System;
using System.ComponentModel;
using System.Linq;

namespace RhinoCodePlugin.Editor.Commands
{
  /// <summary>
  /// Base abstract <see cref="Command"/> for all the editor's available commands.
  /// It has support for ensuring a style in the command display version and
  /// communication with the REC through the states of it.
  /// Additionally it has also support for creating a button toolbar version of
  /// it, ie. for the sake of the <see cref="Panels.CommandsTab"/>.
  /// </summary>
  abstract class BaseCommand : Command, IStyledControl, IStatedControl, INotifyPropertyChanged
  {
    public BaseCommand()
    {
      // Only an attribute on the concrete type is read, because the lookup passes inherit false. A
      // subclass without its own attribute keeps the defaults unless its constructor sets them.
      var cia = GetType().GetCustomAttributes(typeof(CommandInfoAttribute), false).FirstOrDefault() as CommandInfoAttribute;
      if (cia != null)
      {
        ID = cia.ID;
        MenuText = cia.MenuText;
        ToolTip = cia.ToolTip;
        Shortcut = cia.Shortcut;
        IsPublicCommand = cia.IsPublicCommand;
        IsTestCommand = cia.IsTestCommand;
      }
    }

    /// <summary>
    /// This chains to the parameterless constructor first, so the attribute values are already
    /// applied when the icon name is stored.
    /// </summary>
    public BaseCommand(string iconResource) : this()
    {
      IconResource = iconResource;
    }

    /// <summary>
    /// Gets or sets a value that specifies if the command is enabled.
    /// </summary>
    public override bool Enabled
    {
      get => base.Enabled;
      set
      {
        // Bound menu, tool and button items follow this notification, so setting the base value
        // alone would leave them stale.
        base.Enabled = value;
        OnPropertyChanged(nameof(Enabled));
      }
    }

    /// <summary>
    /// Gets or sets the local embeded icon resource name.
    /// </summary>
    public string IconResource { get; protected set; }
    /// <summary>
    /// Gets or sets if the command should be hidden from the UI.
    /// </summary>
    public bool IsPublicCommand { get; protected set; } = true;

    /// <summary>
    /// <para>
    /// Gets or sets if the command should be hidden in non-debug mode.
    /// </para>
    /// <para>
    /// Some test commands are available since v7 for debug purpose,
    /// but remain hidden until debug mode is on or the tool is been debugged.
    /// </para>
    /// </summary>
    public bool IsTestCommand { get; protected set; }

    /// <summary>
    /// Update the enables state of the command.
    /// </summary>
    /// <param name="rce"></param>
    public abstract void UpdateState(RCE rce);

    /// <summary>
    /// Execute the command for an instance of the code editor.
    /// </summary>
    /// <param name="rce"></param>
    public abstract void ExecuteWith(RCE rce);

    /// <summary>
    /// Create a <see cref="MenuItem"/>, for the sake of a menubar,
    /// from this command.
    /// </summary>
    /// <returns>The newly created <see cref="MenuItem"/>.</returns>
    public override MenuItem CreateMenuItem()
    {
      // The cast assumes the base command creates a button menu item. Any other item type would
      // throw here.
      var mi = (ButtonMenuItem)base.CreateMenuItem();
      mi.ToolTip = ToolTip;
      // One-way bindings keep the item a mirror of the command; changing the item never writes
      // back.
      mi.Bind(b => b.Enabled, this, c => c.Enabled, DualBindingMode.OneWay);
      // Control image at a command level but not in main menu ...
      mi.Bind(b => b.Image, this, c => c.Image, DualBindingMode.OneWay);
      return mi;
    }

    /// <summary>
    /// Create a <see cref="ToolItem"/>, dor the sake of a toolbar,
    /// from this command.
    /// </summary>
    /// <returns>The newly created <see cref="ToolItem"/>.</returns>
    public ToolItem CreateToolItem()
    {
      // The bindings are added after the base item is created, so the bound values take over from
      // whatever the base copied.
      var ti = base.CreateToolItem();
      ti.ToolTip = ToolTip;
      // Control image at a command level but not in main menu ...
      ti.Bind(b => b.Image, this, c => c.Image, DualBindingMode.OneWay);
      ti.Bind(b => b.Enabled, this, c => c.Enabled, DualBindingMode.OneWay);

      return ti;
    }

    /// <summary>
    /// Create a <see cref="IconButton"/>, for the sake of a button toolbar,
    /// from this command.
    /// </summary>
    /// <param name="small">Is the button supposed to be small?</param>
    /// <returns>The newly created <see cref="ToolStrip"/> button.</returns>
    internal IconButton CreateIconButton(bool small = false, string iconName = null)
    {
      // An explicit icon name overrides the command's own resource for this button only.
      var button = new IconButton(iconName ?? IconResource) { Small = small };
      button.ToolTip = ToolTip;
      button.Bind(b => b.Enabled, this, c => c.Enabled, DualBindingMode.OneWay);
      button.Click += (b, e) =>
      {
        // Clicks are ignored while disabled, guarding against a click that arrives before the
        // bound Enabled state reaches the button.
        if (Enabled) OnExecuted(e);
      };
      return button;
    }
    /// <summary>
    /// The creator receives the command's icon resource and builds the button, so custom button
    /// types get the same tooltip, binding and guarded click.
    /// </summary>
    internal T CreateIconButton<T>(Func<string, T> creator) where T : IconButton
    {
      var button = creator(IconResource);
      button.ToolTip = ToolTip;
      button.Bind(b => b.Enabled, this, c => c.Enabled, DualBindingMode.OneWay);
      button.Click += (b, e) =>
      {
        if (Enabled) OnExecuted(e);
      };
      return button;
    }

    /// <summary>
    /// Create a <see cref="BaseListItem"/>, for the sake of a list collection,
    /// from this command.
    /// </summary>
    /// <returns>The newly created <see cref="BaseListItem"/>.</returns>
    internal T CreateListItem<T>() where T : BaseListItem, new()
    {
      // Name and image are copied once, not bound, so later style updates do not reach list items.
      var li = new T
      {
        Name = MenuText,
        Image = Image,
      };
      li.Bind(b => b.Enabled, this, c => c.Enabled, DualBindingMode.OneWay);
      li.Selected += (b, e) =>
      {
        // Selection runs the command only while it is enabled, as button clicks do.
        if (Enabled) OnExecuted(e);
      };
      return li;
    }

    /// <summary>
    /// With more than one active command of the type, a prompt lets the user choose. With exactly
    /// one it runs directly, and with none nothing happens.
    /// </summary>
    protected static void RunFromCommands<TCommand>(RCE rce) where TCommand : BaseCommand
    {
      var commands = rce.ActiveCommands.OfType<TCommand>();
      if (commands.Count() > 1)
      {
        var prompt = new CommandPrompt<TCommand>(rce);
        prompt.Show();
      }
      else
      {
        var command = commands.FirstOrDefault();
        command?.Execute();
      }
    }

    void IStyledControl.UpdateStyle(RCE rce)
    {
      var style = rce.ActiveStyle;
      // Commands without an icon resource keep their current image when the style changes.
      if (IconResource != null)
      {
        Image = style.GetIcon(IconResource);
        // Image is re-announced so bound items reload the icon for the new style.
        OnPropertyChanged(nameof(Image));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Sets the arguments of a command for the lifetime of this provider.
    /// </summary>
    public sealed class ArgsProvider<TArgType> : IDisposable where TArgType : struct
    {
      /// <summary>
      /// The provider does not own the command; it only sets and clears its arguments.
      /// </summary>
      private readonly ICommandWithArgs<TArgType> _command;

      public ArgsProvider(ICommandWithArgs<TArgType> command, TArgType args)
      {
        _command = command;
        _command.Arguments = args;
      }

      public void Dispose()
      {
        // The arguments are reset to null on dispose, so use a using block to keep them set only
        // for the enclosed call.
        _command.Arguments = default(TArgType?);
      }
    }
  }
}
