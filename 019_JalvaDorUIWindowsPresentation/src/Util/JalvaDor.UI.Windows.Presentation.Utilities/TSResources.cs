/*
 * Reads strings from the resource manager that LocalizedResources.GetResourceManager() returns.
 * Five accessors build numeric keys, so string.Empty + 0x3 yields "3"; the last accessor takes its
 * key from StringLookup.
 */
using System.Globalization;

#pragma warning disable 1591

internal static class ResourceStrings
{
    /// <summary>
    /// This static initializer runs once, so later changes to CurrentCulture do not affect lookups.
    /// </summary>
    private static CultureInfo culture = CultureInfo.CurrentCulture;

    private static string GetString(string name)
    {
        return LocalizedResources.GetResourceManager().GetString(name, culture);
    }

    public static string GetPrimaryString()
    {
        return GetString(string.Empty + 0x1);
    }

    public static string GetSecondaryString()
    {
        return GetString(string.Empty + 0x2);
    }

    public static string GetTertiaryString()
    {
        return GetString(string.Empty + 0x3);
    }

    public static string GetQuaternaryString()
    {
        return GetString(string.Empty + 0x4);
    }

    public static string GetQuinaryString()
    {
        return GetString(string.Empty + 0x5);
    }

    public static string GetSenaryString()
    {
        return GetString(StringLookup.GetString(1975057032));
    }
}
