/*
 * Editor options attached to one language and serialized as JSON. Two instances combine with & and
 * | only when they share a language. Equality looks at the language alone, so a set of these holds
 * at most one entry per language.
 */
using System;
using System.Text.Json.Serialization;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Editor.Properties;

public sealed class LanguageOptions : IEquatable<LanguageOptions>
{
  #region Props
  [JsonPropertyName("language")]
  public LanguageIdentity LanguageId { get; set; }
  [JsonPropertyName("editorOptions")]
  public EditorOptions EditorOptions { get; set; }
  #endregion

  #region Constructors
  public LanguageOptions() { }
  public LanguageOptions(LanguageIdentity langId) { LanguageId = langId; }
  public LanguageOptions(LanguageIdentity langId, EditorOptions options)
    : this(langId)
  {
    EditorOptions = options;
  }
  #endregion

  #region Operators
  public static bool operator ==(LanguageOptions l, LanguageOptions r) => l.Equals(r);
  public static bool operator !=(LanguageOptions l, LanguageOptions r) => !l.Equals(r);
  public static LanguageOptions operator &(LanguageOptions l, LanguageOptions r)
  {
    // Mixing languages throws instead of producing a result; the editor options are merged with
    // the & operator of EditorOptions.
    if (l.LanguageId != r.LanguageId)
      throw new Exception("Boolean operation over options of different languages is not supported");

    return new LanguageOptions()
    {
      LanguageId = l.LanguageId,
      EditorOptions = l.EditorOptions & r.EditorOptions,
    };
  }
  public static LanguageOptions operator |(LanguageOptions l, LanguageOptions r)
  {
    // This is the same language check as in &; the merged editor options come from the | operator
    // of EditorOptions.
    if (l.LanguageId != r.LanguageId)
      throw new Exception("Boolean operation over options of different languages is not supported");
    return new LanguageOptions()
    {
      LanguageId = l.LanguageId,
      EditorOptions = l.EditorOptions | r.EditorOptions,
    };
  }
  #endregion

  #region Overrides
  /// <summary>
  /// Unlike the other option types, equality and the hash use only LanguageId; that lets sets
  /// find an entry by language whatever its editor options are.
  /// </summary>
  public bool Equals(LanguageOptions other) => LanguageId == other.LanguageId;
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is LanguageOptions lo)
      return Equals(lo);
    return base.Equals(obj);
  }
  /// <summary>
  /// The hash uses only LanguageId, matching Equals, so two entries for one language with different
  /// editor options hash alike.
  /// </summary>
  public override int GetHashCode() => (17 * 23) + LanguageId.GetHashCode();
  #endregion
}
