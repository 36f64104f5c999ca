/*
 * Serialized workspace record that groups command, option, state and style settings under one id
 * and title.
 */
using System;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Editor.Properties;
public class Workspace
{
  #region Props
  [JsonPropertyName("id")]
  public Guid Id { get; set; } = Guid.Empty;
  [JsonPropertyName("title")]
  public string Title { get; set; }
  /// <summary>
  /// Defaults to construction time in UTC; the sub-objects also start non-null, so a fresh
  /// workspace has every section present.
  /// </summary>
  [JsonPropertyName("lastActive")]
  public DateTime LastActive { get; set; } = DateTime.UtcNow;
  [JsonPropertyName("commands")]
  public CommandsOptions Commands { get; set; } = new CommandsOptions();
  [JsonPropertyName("options")]
  public Options Options { get; set; } = new Options();
  [JsonPropertyName("state")]
  public State State { get; set; } = new State();
  [JsonPropertyName("style")]
  public Style Style { get; set; } = new Style();
  #endregion
}
