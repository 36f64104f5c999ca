/*
 * Compile-time build facts: version strings and numbers, build time fields, release flags, the
 * analytics tracking id that Analytics passes to its tracker, and license identifiers.
 */
using System;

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

    public const string GoogleAnalyticsRhinoTrackingID = "YOUR-GA-TRACKING-ID";

    /// <summary>
    /// Built from the major version string and the minor number, so 8 and 0 end the key path in
    /// "8.0".
    /// </summary>
    public static string RegistryRoot
    {
        get
        {
            return $"Software\\TelteRa\\Rhinoceros\\{RhinoBuildConstants.MAJOR_VERSION_STRING}.{RhinoBuildConstants.MINOR_VERSION}";
        }
    }

    /// <summary>
    /// Guids cannot be const in C#, so these are static readonly fields, set once when the class is
    /// first used.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");

    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// These are aliases: the current and previous license ids point at the version 8 and version 7
    /// commercial entries above.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = RhinoBuildConstants.LICENSE_GUID_V8_COMMERCIAL;

    public static readonly Guid LICENSE_GUID_PREV_VERSION = RhinoBuildConstants.LICENSE_GUID_V7_COMMERCIAL;
}
