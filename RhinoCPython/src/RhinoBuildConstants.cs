/*
 * Collects compile-time build constants: the version string used by the assembly attributes, its
 * major and minor parts, build timestamp fields, release and licensing flags, a registry root path
 * built from the major version, and license GUIDs.
 */
using System;
using System.Runtime.InteropServices;

internal static class RhinoBuildConstants
{
  public const string VERSION_STRING = "8.0.22060.12305";
  public const string MAJOR_MINOR_VERSION_STRING = "8.0";
  public const string MAJOR_VERSION_STRING = "8";
  public const int MAJOR_VERSION = 8;
  public const int MINOR_VERSION = 0;

  public const int YEAR = 2022;
  public const int MONTH = 3;
  public const int DAY_OF_MONTH = 1;
  public const int HOUR = 12;
  public const int MINUTE = 30;

  public const bool PRE_RELEASE = true;
  public const bool USE_COMMERCIAL_LICENSE = false;

  public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

  /// <summary>
  /// Built from MAJOR_VERSION, so with a value of 8 the path ends in "8.0".
  /// </summary>
  public static string RegistryRoot => $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.0";

  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  /// <summary>
  /// Aliases for the GUIDs above: this version uses the V8 commercial value and the previous
  /// version uses the V7 one.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
}
