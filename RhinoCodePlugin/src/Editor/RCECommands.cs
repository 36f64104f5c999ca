/*
 * Builds the editor's command set and reports when any of its commands runs. It reflects over its
 * own assembly to create one instance of each concrete, non-language command type, keeping those
 * that are not test commands. It then adds a new, an open and a per-template command for each
 * registered language. Each command's Executed event is passed on through CommandExecuted with the
 * command attached. When the shared command options or the language registry change, it refreshes
 * the commands and calls SetTrigger, and Dispose detaches those two subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Properties;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Editor
{
  sealed class CommandEventArgs : EventArgs
  {
    public BaseCommand Command { get; }
    public CommandEventArgs(BaseCommand cmd) : base() => Command = cmd;
  }

  class RCECommands : RCE.RCEStatefulProperty, IEnumerable<BaseCommand>, IStyledControl, IStatedControl
  {
    public event EventHandler<CommandEventArgs> CommandExecuted;

    readonly List<BaseCommand> _commands = new List<BaseCommand>();
    readonly List<BaseLanguageCommand> _languageCommands = new List<BaseLanguageCommand>();

    public RCECommands(Workspace workspace)
    {
      // Keeps non-abstract BaseCommand subclasses that are not language commands, because language
      // commands are built per language in UpdateLanguages instead.
      var types = GetType().Assembly.GetTypes()
      .Where(t => !t.IsAbstract)
      .Where(t => typeof(BaseCommand).IsAssignableFrom(t))
      .Where(t => !typeof(BaseLanguageCommand).IsAssignableFrom(t));
      foreach (var t in types.ToList())
      {
        var command = (BaseCommand)Activator.CreateInstance(t);
        // Test commands are created but dropped, so they get no Executed handler and never appear
        // in enumeration.
        if (!command.IsTestCommand) _commands.Add(command);
      }
      _commands.ForEach(c => c.Executed += OnCommandExecuted);

      UpdateLanguages();
      // Must run after _commands is filled, since it matches options to commands by ID.
      UpdateCommandStates();

      RCE.SharedCommandsChanged += OnCommandsChanged;

      RhinoCode.Languages.CollectionChanged += OnRegisteredLanguagesChanged;
    }

    void IStatedControl.UpdateState(RCE rce)
    {
      _commands.ForEach(c => c.UpdateState(rce));
      _languageCommands.ForEach(c => c.UpdateState(rce));
    }

    void IStyledControl.UpdateStyle(RCE rce)
    {
      _commands.ForEach(c => ((IStyledControl)c).UpdateStyle(rce));
      _languageCommands.ForEach(c => ((IStyledControl)c).UpdateStyle(rce));
    }

    #region General

    /// <summary>
    /// Unhooks and discards the previous language commands before rebuilding, so a registry change
    /// leaves no duplicate handlers. For each language the order is new, open, then one command per
    /// CodeTemplate; templates of other types are skipped by OfType.
    /// </summary>
    public void UpdateLanguages()
    {
      foreach (var langCommand in _languageCommands)
        langCommand.Executed -= OnCommandExecuted;
      _languageCommands.Clear();

      var languages = RhinoCode.Languages.Query();
      foreach (var language in languages)
      {
        var newCommand = new NewCodeOfLanguageCommand(language.Id);
        newCommand.Executed += OnCommandExecuted;

        var openCommand = new OpenCodeOfLanguageCommand(language.Id);
        openCommand.Executed += OnCommandExecuted;

        var newTemplateCommands = new List<NewTemplateOfLanguageCommand>();
        var templates = language.Templates.OfType<CodeTemplate>();
        foreach (var template in templates)
        {
          var newTemplateCommand = new NewTemplateOfLanguageCommand(language.Id, template);
          newTemplateCommand.Executed += OnCommandExecuted;
          newTemplateCommands.Add(newTemplateCommand);
        }

        _languageCommands.Add(newCommand);
        _languageCommands.Add(openCommand);
        _languageCommands.AddRange(newTemplateCommands);
      }
    }

    void UpdateCommandStates()
    {
      // An option whose ID matches no command is ignored, and a command with no option keeps its
      // current Enabled value.
      foreach (var cmdOption in RCE.SharedCommands.Options)
      {
        var command = _commands.Find(c => c.ID == cmdOption.Id);
        if (command is object)
          command.Enabled = cmdOption.IsEnabled;
      }
    }

    #endregion General

    #region Interface

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <summary>
    /// Yields the general commands first, then the language commands, so Find returns the first
    /// match in that order.
    /// </summary>
    public IEnumerator<BaseCommand> GetEnumerator()
    {
      foreach (var command in _commands)
        yield return command;
      foreach (var command in _languageCommands)
        yield return command;
    }

    /// <summary>
    /// Returns null when no command of that type is present.
    /// </summary>
    public BaseCommand Find<TCommand>() where TCommand : BaseCommand
      => this.OfType<TCommand>().FirstOrDefault();

    #endregion Interface

    /// <summary>
    /// Casts sender to BaseCommand; in this class only commands have this handler attached.
    /// </summary>
    void OnCommandExecuted(object sender, EventArgs e)
      => CommandExecuted?.Invoke(this, new CommandEventArgs((BaseCommand)sender));

    void OnCommandsChanged()
    {
      UpdateCommandStates();
      SetTrigger();
    }

    void OnRegisteredLanguagesChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateLanguages();
      SetTrigger();
    }

    public override void Dispose()
    {
      RCE.SharedCommandsChanged -= OnCommandsChanged;
      RhinoCode.Languages.CollectionChanged -= OnRegisteredLanguagesChanged;
    }
  }
}
