/*
 * Open editor content: a set of code templates plus an optional active index, with a custom JSON
 * converter and set-style & and | operators. The converter writes active only when it has a value
 * and always writes codes. Reading fills whichever of the two properties appear.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;

using Rhino.Runtime.Code;

namespace RhinoCodePlugin.Editor.Properties;
public class State
{
  public class StateConverter : JsonConverter<State>
  {
    public override State Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      var state = new State();
      // The value must be a JSON object; reading stops at its closing brace, and any token in
      // property position that is not a property name throws.
      if (reader.TokenType != JsonTokenType.StartObject)
        throw new JsonException();
      while (reader.Read())
      {
        if (reader.TokenType == JsonTokenType.EndObject)
          break;
        if (reader.TokenType != JsonTokenType.PropertyName)
          throw new JsonException();
        switch (reader.GetString())
        {
          case "active":
            state.ActiveCodeIndex = JsonSerializer.Deserialize<int>(ref reader, options);
            break;
          // Codes are read as concrete CodeTemplate items and stored through the ICodeTemplate
          // interface in a set, so templates that are equal collapse into one.
          case "codes":
            state.Codes = JsonSerializer.Deserialize<List<CodeTemplate>>(ref reader, options)
              .Cast<ICodeTemplate>()
              .ToHashSet();
            break;
        }
      }
      return state;
    }

    public override void Write(Utf8JsonWriter writer, State state, JsonSerializerOptions options)
    {
      writer.WriteStartObject();
      if (state.ActiveCodeIndex is not null)
      {
        writer.WritePropertyName("active");
        writer.WriteNumberValue((int)state.ActiveCodeIndex);
      }
      writer.WritePropertyName("codes");
      JsonSerializer.Serialize(writer, state.Codes, options);
      writer.WriteEndObject();
    }
  }

  #region Props
  public HashSet<ICodeTemplate> Codes { get; set; } = new HashSet<ICodeTemplate>();
  public int? ActiveCodeIndex { get; set; }
  #endregion

  #region Operators
  public static bool operator ==(State l, State r) => l.Equals(r);
  public static bool operator !=(State l, State r) => !l.Equals(r);
  public static State operator &(State l, State r)
  {
    // The intersection is built on a copy so neither operand changes; the result's ActiveCodeIndex
    // is left null, as in |.
    var td = new HashSet<ICodeTemplate>(l.Codes);
    td.IntersectWith(r.Codes);
    return new State()
    {
      Codes = td
    };
  }
  public static State operator |(State l, State r)
  {
    var td = new HashSet<ICodeTemplate>(l.Codes);
    td.UnionWith(r.Codes);
    return new State()
    {
      Codes = td
    };
  }
  #endregion

  #region Overrides
  public bool Equals(State other) => GetHashCode() == other.GetHashCode();
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is State s)
      return Equals(s);
    return base.Equals(obj);
  }
  public override int GetHashCode()
  {
    var hash = 17;
    hash = hash * 23 + ActiveCodeIndex.GetHashCode();
    // Templates are sorted by language taxon id before hashing so the hash does not depend on set
    // order; a null ActiveCodeIndex hashes as 0.
    foreach (ICodeTemplate td in Codes.OrderBy(c => c.LanguageId.Taxon.Id))
      hash = hash * 23 + td.GetHashCode();
    return hash;
  }
  #endregion
}
