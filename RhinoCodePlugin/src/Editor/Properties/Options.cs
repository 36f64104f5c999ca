/*
 * Editor-wide view options: panel visibility flags, shared editor options and a per-language
 * options set, serialized as JSON. The & operator keeps what both operands agree on. The |
 * operator lets the right operand override the left and merges each language through the
 * LanguageOptions operators.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using Rhino.Runtime.Code.Editing;

namespace RhinoCodePlugin.Editor.Properties;

public class Options : IEquatable<Options>
{
  #region Operators
  public static bool operator ==(Options l, Options r) => l.Equals(r);
  public static bool operator !=(Options l, Options r) => !l.Equals(r);
  public static Options operator &(Options l, Options r)
  {
    var options = new Options();
    // A flag survives only when both sides agree; otherwise it stays at the new object's null, so
    // true & false gives null.
    options.ShowBrowser = r.ShowBrowser == l.ShowBrowser ? l.ShowBrowser : options.ShowBrowser;
    options.ShowTerminal = r.ShowTerminal == l.ShowTerminal ? l.ShowTerminal : options.ShowTerminal;
    options.EditorOptions = l.EditorOptions & r.EditorOptions;
    foreach (LanguageOptions lo in r.LanguageOptions)
    {
      // The set matches by language alone, so only languages present in both operands appear, each
      // merged with the & of LanguageOptions.
      if (l.LanguageOptions.TryGetValue(lo, out LanguageOptions val))
        options.LanguageOptions.Add(val & lo);
    }
    return options;
  }
  public static Options operator |(Options l, Options r)
  {
    var options = new Options();
    // r's flag wins unless it is null: l true with r null gives true, and l false with r true
    // gives true.
    options.ShowBrowser = r.ShowBrowser ?? l.ShowBrowser;
    options.ShowTerminal = r.ShowTerminal ?? l.ShowTerminal;
    options.EditorOptions = l.EditorOptions | r.EditorOptions;
    foreach (LanguageOptions lo in r.LanguageOptions)
    {
      if (l.LanguageOptions.TryGetValue(lo, out LanguageOptions val))
        options.LanguageOptions.Add(val | lo);
      else
        options.LanguageOptions.Add(lo);
    }
    // Languages found only in l are added after the r pass, so the result covers the union of
    // languages.
    foreach (LanguageOptions lo in l.LanguageOptions)
    {
      if (!r.LanguageOptions.Contains(lo))
        options.LanguageOptions.Add(lo);
    }
    return options;
  }
  #endregion

  #region Props
  [JsonPropertyName("browser")]
  public bool? ShowBrowser { get; set; }
  [JsonPropertyName("terminal")]
  public bool? ShowTerminal { get; set; }
  [JsonPropertyName("editorOptions")]
  public EditorOptions EditorOptions { get; set; }
  [JsonPropertyName("languageOptions")]
  public HashSet<LanguageOptions> LanguageOptions { get; set; } = new HashSet<LanguageOptions>();
  #endregion

  /// <summary>
  /// Returns null when the language has no entry.
  /// </summary>
  public LanguageOptions GetLanguageOptions(LanguageIdentity langId) => LanguageOptions.FirstOrDefault(lo => lo.LanguageId == langId);

  #region Overrides
  public bool Equals(Options other) => GetHashCode() == other.GetHashCode();
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is Options o)
      return Equals(o);
    return base.Equals(obj);
  }
  public override int GetHashCode()
  {
    var hash = 17;
    hash = hash * 23 + ShowBrowser.GetHashCode();
    hash = hash * 23 + ShowTerminal.GetHashCode();
    hash = hash * 23 + EditorOptions.GetHashCode();
    // Ordering by taxon id keeps the hash stable whatever the set order; each entry adds only its
    // language hash.
    foreach (LanguageOptions lo in LanguageOptions.OrderBy(lot => lot.LanguageId.Taxon.Id))
      hash = hash * 23 + lo.GetHashCode();
    return hash;
  }
  #endregion
}
