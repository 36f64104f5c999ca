/*
 * Set of per-command options serialized under commandOptions, where & and | build a new set from
 * two operands entry by entry and equality rests on a hash that does not depend on set order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Editor.Properties;

public class CommandsOptions
{
  #region Operators
  public static bool operator ==(CommandsOptions l, CommandsOptions r) => l.Equals(r);
  public static bool operator !=(CommandsOptions l, CommandsOptions r) => !l.Equals(r);
  public static CommandsOptions operator &(CommandsOptions l, CommandsOptions r)
  {
    var commandOptions = new CommandsOptions();
    foreach (CommandOptions co in r.Options)
    {
      // TryGetValue matches by CommandOptions equality, which includes IsEnabled, so only entries
      // with the same Id and flag pass; the result keeps just the entries common to both sets.
      if (l.Options.TryGetValue(co, out CommandOptions val))
        commandOptions.Options.Add(val & co);
    }
    return commandOptions;
  }
  public static CommandsOptions operator |(CommandsOptions l, CommandsOptions r)
  {
    var commandOptions = new CommandsOptions();
    foreach (CommandOptions co in r.Options)
    {
      if (l.Options.TryGetValue(co, out CommandOptions val))
        commandOptions.Options.Add(val | co);
      else
        commandOptions.Options.Add(co);
    }
    // This second pass adds l's entries that are absent from r; for example l {a:true} and r
    // {a:false} yield both entries, because they differ in IsEnabled.
    foreach (CommandOptions co in l.Options)
    {
      if (!r.Options.Contains(co))
        commandOptions.Options.Add(co);
    }
    return commandOptions;
  }
  #endregion

  [JsonPropertyName("commandOptions")]
  public HashSet<CommandOptions> Options { get; set; } = new();
  #region Overrides
  public bool Equals(CommandsOptions other) => GetHashCode() == other.GetHashCode();
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is CommandsOptions co)
      return Equals(co);
    return base.Equals(obj);
  }
  public override int GetHashCode()
  {
    var hash = 17;
    // Sorting by Id makes the hash independent of HashSet iteration order.
    foreach (CommandOptions co in this.Options.OrderBy(co => co.Id))
      hash = hash * 23 + co.GetHashCode();
    return hash;
  }
  #endregion
}
