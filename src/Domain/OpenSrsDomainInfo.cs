/*
 * Reads what a reply says about one domain into read-only properties, and returns null unless
 * sponsoring_rsp is exactly "1" or "0". Every other field is optional: flags that are absent or
 * unreadable become null, the expiry goes through OpenSrsDates.Parse, the owner is taken from
 * contact_set, and the name servers are normalized and put in sort order.
 */
namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     What OpenSRS knows about one domain. Read only when the reply states the sponsoring flag.
/// </summary>
internal sealed class OpenSrsDomainInfo
{
    public OpenSrsDomainInfo(
        bool isSponsored,
        DateTimeOffset? expiresAt,
        bool? autoRenew,
        bool? letExpire,
        IReadOnlyList<string> nameservers,
        OpenSrsAssoc? owner
    )
    {
        IsSponsored = isSponsored;
        ExpiresAt = expiresAt;
        AutoRenew = autoRenew;
        LetExpire = letExpire;
        Nameservers = nameservers;
        Owner = owner;
        return;
    }

    public bool IsSponsored { get; }

    public DateTimeOffset? ExpiresAt { get; }

    public bool? AutoRenew { get; }

    public bool? LetExpire { get; }

    public IReadOnlyList<string> Nameservers { get; }

    public OpenSrsAssoc? Owner { get; }

    public static OpenSrsDomainInfo? From(OpenSrsReply reply)
    {
        OpenSrsAssoc attributes = reply.Attributes;
        bool? isSponsored = OpenSrsFlags.Read(attributes.Text("sponsoring_rsp"));
        if (!isSponsored.HasValue)
        {
            return null;
        }

        // A missing contact_set leaves Owner null instead of failing.
        OpenSrsAssoc? contactSet = attributes.Assoc("contact_set");
        return new OpenSrsDomainInfo(
            isSponsored.Value,
            OpenSrsDates.Parse(attributes.Text("expiredate")),
            OpenSrsFlags.Read(attributes.Text("auto_renew")),
            OpenSrsFlags.Read(attributes.Text("let_expire")),
            NameserversOf(attributes.List("nameserver_list")),
            contactSet?.Assoc("owner")
        );
    }

    public override string ToString() => nameof(OpenSrsDomainInfo);

    /// <summary>
    ///     The name servers of the entries that hold one, by their sort order; entries without a sort order come last
    ///     and keep the place they answered in.
    /// </summary>
    private static IReadOnlyList<string> NameserversOf(OpenSrsList? list)
    {
        if (list is null)
        {
            return [];
        }

        var entries = new List<(int Order, int Index, string Name)>();
        int index = 0;
        foreach (OpenSrsValue item in list.Items)
        {
            if (item is OpenSrsAssoc nameserver)
            {
                string? name = nameserver.Text("name");
                if (name is not null && name.Length > 0)
                {
                    // A missing or non-numeric sort order becomes int.MaxValue, which puts that
                    // entry after all numbered ones.
                    int order = int.TryParse(nameserver.Text("sort_order"), out int parsed) ? parsed : int.MaxValue;
                    entries.Add((order, index, OpenSrsNameservers.Normalize(name)));
                }
            }

            // The index counts every item, skipped ones included, so it is the entry's position in
            // the reply.
            index++;
        }

        // For example, (order 2, index 0, ns2), (no order, index 1, nsx) and (order 1, index 2,
        // ns1) come out as ns1, ns2, nsx.
        return entries.OrderBy(entry => entry.Order).ThenBy(entry => entry.Index).Select(entry => entry.Name).ToList();
    }
}
