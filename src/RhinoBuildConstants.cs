/// <summary>
/// Compile-time build details: the version as full, major.minor and major strings plus integer
/// parts, build timestamp fields, pre-release and commercial-license flags, an analytics tracking
/// ID, a registry root path formatted from MAJOR_VERSION, and license GUIDs, with the current and
/// previous-version entries aliased to two of the commercial ones.
/// </summary>
internal static class RhinoBuildConstants
{
    public const string VERSION_STRING = "8.37.26307.15001";
    public const string MAJOR_MINOR_VERSION_STRING = "8.37";
    public const string MAJOR_VERSION_STRING = "8";
    public const int MAJOR_VERSION = 8;
    public const int MINOR_VERSION = 37;
    public const int YEAR = 2026;
    public const int MONTH = 11;
    public const int DAY_OF_MONTH = 3;
    public const int HOUR = 15;
    public const int MINUTE = 0;
    public const bool PRE_RELEASE = false;
    public const bool USE_COMMERCIAL_LICENSE = true;
    public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

    public static string RegistryRoot
    {
        get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
    }

    public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly System.Guid LICENSE_GUID_V8_COMMERCIAL = new System.Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
    public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
    public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
    public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
}
