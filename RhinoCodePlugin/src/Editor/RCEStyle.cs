/*
 * Supplies theme-dependent colors and embedded icons for the editor and follows the shared
 * dark-mode setting. OnStyleChanged reacts to the shared style event by switching ActiveTheme. The
 * ActiveTheme setter clears the static icon cache and raises property-change notifications for the
 * color and icon properties before calling SetTrigger. Icons are found by building a resource name
 * from the file name, the theme and the hover or highlight flags, then loaded from the executing
 * assembly's manifest resources and cached under that name. Dispose detaches the instance from the
 * shared event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using RhinoCodePlugin.Editor.Properties;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Editor;

sealed class RCEStyle : RCE.RCEStatefulProperty
{

  internal enum ImageFormat { png, svg }
  /// <summary>
  /// Hover and Highlighted are separate bits, so both can be requested together; Default adds no
  /// suffix.
  /// </summary>
  [Flags]
  internal enum ImageType { Default = 0x0, Hover = 0x2, Highlighted = 0x4 }
  private class IconInfo
  {
    public string Id { get; set; }
    public string FrameId { get; set; }
    public string FrameIdFormat { get; set; }
    public ImageFormat Format { get; set; }
    public ImageType Type { get; set; }
    /// <summary>
    /// FrameIdFormat holds a {0} slot, so frame 3 produces a name ending in _Frame3 followed by the
    /// extension.
    /// </summary>
    public void SetFrame(uint frameIndex)
    {
      this.FrameId = string.Format(this.FrameIdFormat, frameIndex);
    }
  }

  #region Statics
  public static string Title { get; set; } = "Rhino Code Editor";
  public static Size StartSize { get; set; } = new Size(800, 800);
  public static Size MinSize { get; set; } = new Size(600, 800);
  public static Size EditorOptionsSize { get; set; } = new Size(500, 400);
  public static Size LanguageOptionsSize { get; set; } = new Size(400, 300);
  public static bool Resizable { get; set; } = true;
  public static int LayoutSpacing { get; } = 5;
  public static int ButtonSize { get; } = 28;
  public static int ButtonSizeSmall { get; } = 20;
  public static int MinCodeEditorHeight { get; } = 200;
  public static int MinConsolesPanelHeight { get; } = 200;
  public static int MinStatusTrayHeight { get; } = 28;
  public static int MinWelcomeLowerPanelHeight { get; } = 105;
  #endregion

  #region Privates
  private readonly Color _fieldDarkColor = SystemColors.Control;
  private readonly Color _fieldLightColor = SystemColors.Control;
  private readonly Color _accentDarkColor = SystemColors.WindowBackground;
  private readonly Color _accentLightColor = SystemColors.WindowBackground;
  private readonly Color _borderDarkColor = Color.FromGrayscale(0.3f, 1f);
  private readonly Color _borderLightColor = Color.FromGrayscale(0.8f, 1f);
  private readonly Color _statusTrayDarkColor = Color.FromGrayscale(0.2f, 1f);
  private readonly Color _statusTrayLightColor = SystemColors.Control;
  /// <summary>
  /// This is the theme in effect before the first shared dark-mode override; it is captured once so
  /// that clearing the override can return to it.
  /// </summary>
  private EditorTheme? _initialTheme;
  private EditorTheme _theme;
  #endregion

  #region Props
  public EditorTheme ActiveTheme
  {
    get => _theme;
    set
    {
      _theme = value;
      // Cached icon ids already include the theme suffix; because the cache is static, this clears
      // it for every instance.
      s_iconCache.Clear();
      // Notifies each public instance property whose type can hold a Color or an Icon, leaving out
      // Trigger, then calls SetTrigger.
      GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(
        p => (p.PropertyType.IsAssignableFrom(typeof(Color)) ||
              p.PropertyType.IsAssignableFrom(typeof(Icon))) && p.Name != "Trigger")
              .ToList().ForEach(p => OnPropertyChanged(p.Name));
      SetTrigger();
    }
  }
  public Color FieldColor => ActiveTheme == EditorTheme.Dark ? _fieldDarkColor : _fieldLightColor;
  public Color AccentColor => ActiveTheme == EditorTheme.Dark ? _accentDarkColor : _accentLightColor;
  public Color BorderColor => ActiveTheme == EditorTheme.Dark ? _borderDarkColor : _borderLightColor;
  public static Color HeaderTextColor => Colors.DarkGray;
  public Color StatusTrayColor => ActiveTheme == EditorTheme.Dark ? _statusTrayDarkColor : _statusTrayLightColor;
  public Color CommandPanelFieldColor => ActiveTheme == EditorTheme.Dark ? Color.FromGrayscale(0.2f) : Color.FromGrayscale(0.85f);
  public Color CommandPanelInputColor => ActiveTheme == EditorTheme.Dark ? Color.FromGrayscale(0.15f) : Color.FromGrayscale(0.95f);
  public Color StatusTrayTextColor => ActiveTheme == EditorTheme.Dark ? Color.FromGrayscale(0.6f) : Color.FromGrayscale(0.4f);
  /// <summary>
  /// Hex strings are parsed as base-16 integers and passed to FromRgb; the dark and light themes
  /// use different values.
  /// </summary>
  public Color StatusTrayOkColor => ActiveTheme == EditorTheme.Dark ? Color.FromRgb(Convert.ToInt32("8EC400", 16)) : Color.FromRgb(Convert.ToInt32("A5CE00", 16));
  public Color StatusTrayErrorColor => ActiveTheme == EditorTheme.Dark ? Color.FromRgb(Convert.ToInt32("F41D09", 16)) : Color.FromRgb(Convert.ToInt32("FF5545", 16));
  public Color StatusTrayWarningColor => ActiveTheme == EditorTheme.Dark ? Color.FromRgb(Convert.ToInt32("EC9500", 16)) : Color.FromRgb(Convert.ToInt32("FFAB00", 16));
  public Color StatusTrayInfoColor => ActiveTheme == EditorTheme.Dark ? Color.FromRgb(Convert.ToInt32("3184EE", 16)) : Color.FromRgb(Convert.ToInt32("58AEFF", 16));
  public Color ConsolesTrayDefaultBackgroundColor => ActiveTheme == EditorTheme.Dark ? _statusTrayDarkColor : _statusTrayLightColor;
  public Color ConsolesTrayTerminalBackgroundColor => ActiveTheme == EditorTheme.Dark ? Colors.Black : Color.FromGrayscale(0.95f);
  #endregion

  #region RCERunTimeStyle Implmentation
  /// <summary>
  /// The cache is shared by all instances and keyed by the full resource name; only successful
  /// loads are stored, so a missing icon is looked up again on each call.
  /// </summary>
  private static readonly ConcurrentDictionary<string, Icon> s_iconCache = new ConcurrentDictionary<string, Icon>();
  /// <summary>
  /// Resource names are read once per instance and used to check that a resource exists before
  /// loading it.
  /// </summary>
  private readonly string[] _resourceNames = RCE.ExecutingAssembly.GetManifestResourceNames();

  #region Icons
  internal Icon GetIcon(string name, ImageType iconType = ImageType.Default)
  {
    IconInfo info = BuildIconResourceName(name, iconType);
    if (info is not null)
    {
      if (s_iconCache.TryGetValue(info.Id, out Icon icon))
        return icon;
      icon = GetIconFromResource(info);
      if (icon is not null)
      {
        s_iconCache[info.Id] = icon;
        return icon;
      }
    }
    return null;
  }
  internal List<Icon> GetIconSequence(string name, ImageType iconType = ImageType.Default)
  {
    IconInfo info = BuildIconResourceName(name, iconType);
    if (info is not null)
    {
      var seq = new List<Icon>();
      // Frames load from _Frame0 upward and stop at the first one that is missing. Frames are not
      // cached, and an unknown format or a missing Frame0 gives an empty list.
      uint frame = 0;
      while (true)
      {
        Icon icon = GetIconFromResource(info, true);
        if (icon is null)
          break;
        seq.Add(icon);
        frame++;
        info.SetFrame(frame);
      }
      return seq;
    }
    return new List<Icon>();
  }
  private IconInfo BuildIconResourceName(string name, ImageType iconType = ImageType.Default)
  {
    // The extension without its dot must parse as png or svg; otherwise null is returned. For
    // example, Run.png with the dark theme and Hover gives the id
    // RhinoCodePlugin.Resources.Icons.Run_Dark_Hover.png.
    string extension = Path.GetExtension(name).ToLower();
    if (Enum.TryParse(extension.Substring(1), out ImageFormat imageFormat))
    {
      string file = Path.GetFileNameWithoutExtension(name);
      file = ActiveTheme == EditorTheme.Dark ? $"{file}_Dark" : file;
      file = iconType.HasFlag(ImageType.Hover) ? $"{file}_Hover" : file;
      file = iconType.HasFlag(ImageType.Highlighted) ? $"{file}_Highlighted" : file;
      return new IconInfo()
      {
        Id = $"RhinoCodePlugin.Resources.Icons.{file}{extension}",
        FrameId = $"RhinoCodePlugin.Resources.Icons.{file}_Frame0{extension}",
        FrameIdFormat = $"RhinoCodePlugin.Resources.Icons.{file}_Frame{{0}}{extension}",
        Format = imageFormat,
        Type = iconType
      };
    }
    return null;
  }
  private Icon GetIconFromResource(IconInfo iconInfo, bool frame = false)
  {
    string id = frame ? iconInfo.FrameId : iconInfo.Id;
    if (_resourceNames.Contains(id))
    {
      // Only png resources are turned into icons; an svg name that exists still returns null.
      switch (iconInfo.Format)
      {
        case ImageFormat.png:
          return Icon.FromResource(id, RCE.ExecutingAssembly);
        default:
          return null;
      }
    }
    return null;
  }
  #endregion Icons

  internal RCEStyle(Workspace w)
  {
    // Dispose removes this handler; until then, the event's publisher holds a reference to this
    // instance.
    RCE.SharedStyleChanged += OnStyleChanged;
  }

  private void OnStyleChanged()
  {
    // A set dark-mode value overrides the theme; the prior theme is remembered only on the first
    // override.
    if (RCE.SharedStyle.IsDarkMode is bool isDarkMode)
    {
      if (!_initialTheme.HasValue)
        _initialTheme = ActiveTheme;
      ActiveTheme = isDarkMode ? EditorTheme.Dark : EditorTheme.Light;
    }
    else
    {
      // With no shared preference, the remembered theme is restored if one exists, and SetTrigger
      // runs either way.
      if (_initialTheme.HasValue)
        ActiveTheme = _initialTheme.Value;
      SetTrigger();
    }
  }

  public override void Dispose()
  {
    RCE.SharedStyleChanged -= OnStyleChanged;
  }
  #endregion RCERunTimeStyle Implmentation

}
