// Stand-in for the Precise Locale plug-in: the region of the machine's culture settings.
using System.Globalization;

public static class PreciseLocale
{
    /// <summary> The two-letter region, as "US". </summary>
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
