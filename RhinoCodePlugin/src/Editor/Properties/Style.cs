/*
 * Shared dark-mode preference in which null means unspecified; & keeps the value only when both
 * sides agree, and | lets a non-null right side win.
 */
using System.Text.Json.Serialization;

using Rhino.Runtime.Code.Editing;

namespace RhinoCodePlugin.Editor.Properties;
public class Style
{
  #region Props
  [JsonPropertyName("darkMode")]
  public bool? IsDarkMode { get; set; }
  #endregion

  #region Operators
  public static bool operator ==(Style l, Style r) => l.Equals(r);
  public static bool operator !=(Style l, Style r) => !l.Equals(r);
  public static Style operator &(Style l, Style r)
  {
    var s = new Style();
    // Disagreement leaves null, so true & null gives null.
    s.IsDarkMode = r.IsDarkMode == l.IsDarkMode ? l.IsDarkMode : s.IsDarkMode;
    return s;
  }
  public static Style operator |(Style l, Style r)
  {
    var s = new Style();
    s.IsDarkMode = r.IsDarkMode ?? l.IsDarkMode;
    return s;
  }
  #endregion

  #region Overrides
  public bool Equals(Style other) => GetHashCode() == other.GetHashCode();
  public override bool Equals(object obj)
  {
    if (obj is null)
      return false;
    if (obj is Style s)
      return Equals(s);
    return base.Equals(obj);
  }
  /// <summary>
  /// Null maps to -1 so it differs from false: null gives 390, false gives 391 and true gives 392.
  /// </summary>
  public override int GetHashCode() => (17 * 23) + (IsDarkMode is not null ? IsDarkMode.GetHashCode() : -1);
  #endregion
}
