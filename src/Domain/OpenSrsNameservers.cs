namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     How name server hosts are brought to one form. A host name is not case-sensitive, so names are compared
///     trimmed and lower-cased.
/// </summary>
internal static class OpenSrsNameservers
{
    /// <summary>
    /// Example: "  NS1.Example.COM " becomes "ns1.example.com".
    /// </summary>
    public static string Normalize(string name) => name.Trim().ToLowerInvariant();

    public static IReadOnlyList<string> Normalize(IEnumerable<string> names) => names.Select(Normalize).ToList();

    /// <summary>
    ///     The whole target set in its normalized form, or none of it: a set holding an empty host or a character that
    ///     XML cannot carry is refused whole.
    /// </summary>
    public static IReadOnlyList<string>? Wanted(IEnumerable<string> names)
    {
        IReadOnlyList<string> normalized = Normalize(names);
        // All or nothing, so one bad host refuses the whole set. An empty input passes and gives
        // an empty list, not null.
        return normalized.All(name => name.Length > 0 && OpenSrsCharacters.IsCarriedByXml(name)) ? normalized : null;
    }
}
