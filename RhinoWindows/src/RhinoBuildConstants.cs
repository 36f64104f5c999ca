/* DO NOT MODIFY this file is auto-generated. */
internal static class RhinoBuildConstants
{
  public const string
    VERSION_STRING = "8.0.22060.12305",
    MAJOR_MINOR_VERSION_STRING = "8.0",
    MAJOR_VERSION_STRING = "8",
    GoogleAnalyticsRhinoTrackingID = "UA-000000-0";

  public static string RegistryRoot
  {
    // Builds the key path from MAJOR_VERSION on every read, with the minor part fixed as the
    // literal ".0": for MAJOR_VERSION 8 the key ends in "8.0" whatever MINOR_VERSION holds.
    get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
  }

  public const int
    MAJOR_VERSION = 8,
    MINOR_VERSION = 0,
    YEAR = 2022,
    MONTH = 3,
    DAY_OF_MONTH = 1,
    HOUR = 12,
    MINUTE = 30;

  public const bool
    PRE_RELEASE = true,
    USE_COMMERCIAL_LICENSE = false;

  /// <summary>
  /// These are static readonly because Guid values cannot be const. LICENSE_GUID_THIS_VERSION and
  /// LICENSE_GUID_PREV_VERSION take the V8 and V7 commercial values, which must be declared above
  /// them, since static fields initialize in textual order.
  /// </summary>
  public static readonly System.Guid
    LICENSE_GUID_V7_COMMERCIAL = new System.Guid("{59FF75C9-9C71-4EF8-A290-6B590F3FC63A}"),
    LICENSE_GUID_V8_COMMERCIAL = new System.Guid("{868C63F5-3760-4A45-8600-5399CC57B47C}"),
    LICENSE_GUID_V6_WIP = new System.Guid("{06BB1079-5A56-47A1-AD6D-0B45183D894B}"),
    LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL,
    LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
}
