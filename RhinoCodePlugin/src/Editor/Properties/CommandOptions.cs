/*
 * Per-command enabled flag, keyed by Id and serialized as JSON, with combining operators that the
 * CommandsOptions set operators call for each matching entry.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Editor.Properties;

public class CommandOptions
{
  #region Operators
  public static bool operator ==(CommandOptions l, CommandOptions r) => l.Equals(r);
  public static bool operator !=(CommandOptions l, CommandOptions r) => !l.Equals(r);
  public static CommandOptions operator &(CommandOptions l, CommandOptions r)
  {
    // The result always keeps l's Id; when the flags disagree the result is enabled, so true &
    // false gives true.
    return new CommandOptions()
    {
      Id = l.Id,
      IsEnabled = r.IsEnabled == l.IsEnabled ? l.IsEnabled : true
    };
  }
  public static CommandOptions operator |(CommandOptions l, CommandOptions r)
  {
    return new CommandOptions()
    {
      Id = l.Id,
      IsEnabled = r.IsEnabled || l.IsEnabled,
    };
  }
  #endregion

  [JsonPropertyName("id")]
  public string Id { get; set; } = string.Empty;
  [JsonPropertyName("enabled")]
  public bool IsEnabled { get; set; } = true;
  #region Overrides
  /// <summary>
  /// Equality compares hash codes, so two entries match only when both Id and IsEnabled agree.
  /// </summary>
  public bool Equals(CommandOptions other) => GetHashCode() == other.GetHashCode();
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is CommandOptions co)
      return Equals(co);
    return base.Equals(obj);
  }
  public override int GetHashCode() => ((17 * 23) + Id.GetHashCode()) * 23 + IsEnabled.GetHashCode();
  #endregion
}
