using System.Collections.Generic;
using System.Linq;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// The protocol facts every nameserver reply shares: how entries are compared,
/// and what can be sent at all.
/// </summary>
internal static class OpenSrsNameservers
{
    /// <summary>
    /// How nameservers are compared, here and elsewhere.
    /// </summary>
    public static string Normalize(string name)
    {
        // Makes ' NS1.Example.com ' equal to 'ns1.example.com'. A null name throws.
        return name.Trim().ToLowerInvariant();
    }

    public static IReadOnlyList<string> Normalize(IEnumerable<string> names)
    {
        return names.Select(Normalize).ToList();
    }

    /// <summary>
    /// What a domain is asked to be delegated to, in normalized form, or null
    /// when any name is empty or cannot be carried in XML.
    /// </summary>
    public static IReadOnlyList<string> Wanted(IEnumerable<string> names)
    {
        // The check runs after trimming, so a name of only spaces is refused. One bad name refuses
        // the whole list, and an empty input gives an empty list.
        IReadOnlyList<string> wanted = Normalize(names);

        return wanted.All(
            name => name.Length > 0 && OpenSrsCharacters.IsCarriedByXml(name))
            ? wanted
            : null;
    }
}
