/*
 * Compile-time build constants: the version as a string and in parts, build time parts, a
 * pre-release flag, license identifiers for this and earlier versions, an analytics tracking value
 * and a registry root derived from the major version.
 */
using System;

internal static class RhinoBuildConstants
{
  // Version numbers
  public const string VERSION_STRING = "8.0.22060.12305";
  public const string MAJOR_MINOR_VERSION_STRING = "8.0";
  public const string MAJOR_VERSION_STRING = "8";
  public const Int32 MAJOR_VERSION = 8;
  public const Int32 MINOR_VERSION = 0;
  public const Int32 YEAR = 2022;
  public const Int32 MONTH = 3;
  public const Int32 DAY_OF_MONTH = 1;
  public const Int32 HOUR = 12;
  public const Int32 MINUTE = 30;
  public const bool PRE_RELEASE = true;
  // License settings
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public const bool USE_COMMERCIAL_LICENSE = false;
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  
  // Google analytics
  public const string GoogleAnalyticsRhinoTrackingID = @"<GOOGLE_ANALYTICS_TRACKING_ID>";

  public static string RegistryRoot
  {
    // With MAJOR_VERSION 8 this ends in \8.0; the minor part is written as 0 rather than read from
    // MINOR_VERSION.
    get { return $@"Software\TelteRa\Rhinoceros\{MAJOR_VERSION}.0"; }
  }
}
