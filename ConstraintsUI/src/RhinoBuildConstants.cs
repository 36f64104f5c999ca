/*
 * Gathers compile-time version numbers, license identifiers and a registry path for the host
 * build. The flags and numbers are constants, while the GUIDs are static readonly fields because a
 * Guid cannot be const. RegistryRoot is computed on each read from the major and minor constants,
 * so it follows any change to them.
 */
using System;

namespace ConstraintsUI
{
  static class RhinoBuildConstants
  {
    #region Rhino version number constants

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
    #endregion

    #region Rhino license GUIDs

    // Commercial license GUID for Rhino V7.
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");

    // Commercial license GUID for this version of Rhino - V8.
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");

    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
    #endregion


    /// <summary>
    /// The ids for this version and the previous one alias the commercial ids above, so only those
    /// declarations hold the actual values.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;

    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;


    #region Rhino paths

    public const string GoogleAnalyticsRhinoTrackingID = "<google-analytics-tracking-id>";


    /// <summary> RegistryRoot is "Software\TelteRa\Rhinoceros\8.0". </summary>
    public static string RegistryRoot => $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.{MINOR_VERSION}";


    #endregion
  }
}
