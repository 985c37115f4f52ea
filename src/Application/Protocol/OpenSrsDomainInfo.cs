using System.Linq;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>The parts of a GET_DOMAIN reply the provider reads.</summary>
internal sealed class OpenSrsDomainInfo
{
    public OpenSrsDomainInfo(
        bool isSponsored,
        DateTimeOffset? expiresAt,
        bool? autoRenew,
        bool? letExpire,
        IReadOnlyList<string> nameservers,
        OpenSrsAssoc? owner,
        OpenSrsAssoc? admin,
        OpenSrsAssoc? billing,
        OpenSrsAssoc? tech)
    {
        IsSponsored = isSponsored;
        ExpiresAt = expiresAt;
        AutoRenew = autoRenew;
        LetExpire = letExpire;
        Nameservers = nameservers;
        Owner = owner;
        Admin = admin;
        Billing = billing;
        Tech = tech;
    }

    /// <summary>Whether the reseller sponsors the domain (sponsoring_rsp).</summary>
    public bool IsSponsored { get; }

    public DateTimeOffset? ExpiresAt { get; }

    public bool? AutoRenew { get; }

    public bool? LetExpire { get; }

    /// <summary>The name servers, in their sort order.</summary>
    public IReadOnlyList<string> Nameservers { get; }

    /// <summary>The contact set's owner entry, as the protocol carries it.</summary>
    public OpenSrsAssoc? Owner { get; }

    public OpenSrsAssoc? Admin { get; }

    public OpenSrsAssoc? Billing { get; }

    public OpenSrsAssoc? Tech { get; }

    /// <summary>The details a reply carries, or null where it does not say whether the domain is sponsored.</summary>
    public static OpenSrsDomainInfo? From(OpenSrsReply reply)
    {
        var attributes = reply.Attributes;
        // Only the sponsoring flag is required. Every other field is null, or empty for the name
        // servers, when missing or unreadable.
        if (OpenSrsFlags.Read(attributes.Text("sponsoring_rsp")) is not { } isSponsored) return null;
        // Without a contact set, all four contacts are null.
        var contactSet = attributes.Assoc("contact_set");
        return new OpenSrsDomainInfo(
            isSponsored,
            OpenSrsDates.Parse(attributes.Text("expiredate")),
            OpenSrsFlags.Read(attributes.Text("auto_renew")),
            OpenSrsFlags.Read(attributes.Text("let_expire")),
            NameserversOf(attributes.List("nameserver_list")),
            contactSet?.Assoc("owner"),
            contactSet?.Assoc("admin"),
            contactSet?.Assoc("billing"),
            contactSet?.Assoc("tech"));
    }

    /// <inheritdoc />
    public override string ToString() => nameof(OpenSrsDomainInfo);

    /// <summary>The hosts in the order the sort order names, a host lacking one after those that have one.</summary>
    private static IReadOnlyList<string> NameserversOf(OpenSrsList? list)
    {
        // A reply without a name server list has no name servers.
        if (list is null) return [];
        var entries = new List<(int Order, int Position, string Name)>();
        var position = 0;
        foreach (var item in list.Items)
        {
            // An entry that is not an assoc or has no name is skipped, but still counts toward
            // position.
            if (item is OpenSrsAssoc host && host.Text("name") is { Length: > 0 } name)
            {
                // A missing or unreadable sort order sorts last. For sort orders 2, none and 1,
                // the hosts come out as 1, 2, then none.
                var order = int.TryParse(host.Text("sort_order"), out var parsed) ? parsed : int.MaxValue;
                entries.Add((order, position, OpenSrsNameservers.Normalize(name)));
            }

            position++;
        }

        // Position keeps the reply's order among hosts with the same sort order.
        return entries.OrderBy(entry => entry.Order).ThenBy(entry => entry.Position)
            .Select(entry => entry.Name).ToList();
    }
}
