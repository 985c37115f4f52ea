using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
/// The instants OpenSRS writes. It sends no offset, so every one is UTC.
/// </summary>
internal static class OpenSrsDates
{
    public const string DayFormat = "yyyy-MM-dd";

    private const string Format = "yyyy-MM-dd HH:mm:ss";

    /// <summary>An instant OpenSRS wrote, read in the zone it omitted.</summary>
    public static DateTimeOffset? Parse(string text)
    {
        // Any other layout, such as one with no seconds or a 'T' between date and time, yields
        // null rather than a guess.
        return DateTimeOffset.TryParseExact(
            text, Format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date)
            ? date
            : null;
    }
}
