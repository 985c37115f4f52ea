using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// The protocol facts behind picking an answer apart, so every caller
/// judges the registry's replies the same way.
/// </summary>
internal static class OpenSrsReplyReader
{
    /// <summary>
    /// Compared by exact text, so case matters.
    /// </summary>
    private static readonly string[] PendingOrderStatuses =
        ["pending", "waiting", "pending_fax", "ca_owner_approval"];

    /// <summary>
    /// What a lookup reply says about a domain: available, premium, taken,
    /// waiting on a registration, not serviced, or undecided when the answer
    /// has no form the registry would give.
    /// A premium name is told apart by the reason the reply gives.
    /// </summary>
    public static OpenSrsLookupOutcome Lookup(OpenSrsReply reply)
    {
        // A failed reply still carries its code. Only the not-serviced code is told apart; every
        // other failure stays undecided.
        if (!reply.IsSuccess)
        {
            return reply.Is(OpenSrsResponseCode.TldNotServiced)
                ? OpenSrsLookupOutcome.NotServiced
                : OpenSrsLookupOutcome.Undecided;
        }

        string status = reply.Attributes.Text("status");
        // Any other reason text counts as an ordinary available name.
        bool premium = reply.Attributes.Text("reason") == "Premium Name";

        // Code and status must agree. An available code with another status falls through to
        // undecided.
        if (reply.Is(OpenSrsResponseCode.DomainAvailable) && status == "available")
        {
            return premium
                ? OpenSrsLookupOutcome.Premium
                : OpenSrsLookupOutcome.Available;
        }

        if (reply.Is(OpenSrsResponseCode.DomainTaken) && status == "taken")
        {
            return OpenSrsLookupOutcome.Taken;
        }

        if (reply.Is(OpenSrsResponseCode.WaitingRegistration))
        {
            return OpenSrsLookupOutcome.WaitingRegistration;
        }

        return OpenSrsLookupOutcome.Undecided;
    }

    /// <summary>
    /// What a registration answer says: completed, queued, pending, or
    /// rejected; undecided when the answer has no form the registry would give.
    /// </summary>
    public static OpenSrsRegistrationOutcome Registration(OpenSrsReply reply)
    {
        if (!reply.IsSuccess)
        {
            // Unlike a lookup, a failed reply here is a rejection, not undecided.
            return OpenSrsRegistrationOutcome.Rejected;
        }

        // A forced pending flag that is present and not plainly off
        // means the order is queued.
        string forcedPending = reply.Attributes.Text("forced_pending");
        // This runs before the codes, so a queued flag wins even over a success code. A value Read
        // cannot decide counts as on; only an absent key or a plain off passes.
        if (forcedPending != null && OpenSrsFlags.Read(forcedPending) != false)
        {
            return OpenSrsRegistrationOutcome.Queued;
        }

        if (reply.Is(OpenSrsResponseCode.AcceptedForProcessing))
        {
            return OpenSrsRegistrationOutcome.Pending;
        }

        if (reply.Is(OpenSrsResponseCode.Success))
        {
            // A reason for asynchronous processing means the registration
            // is not finished yet.
            return reply.Attributes.Text("async_reason") != null
                ? OpenSrsRegistrationOutcome.Pending
                : OpenSrsRegistrationOutcome.Completed;
        }

        return OpenSrsRegistrationOutcome.Undecided;
    }

    /// <summary>
    /// Whether the reply says WHOIS privacy is enabled or being enabled.
    /// Null where the reply is not a success or names no known state.
    /// </summary>
    public static bool? PrivacyEnabled(OpenSrsReply reply)
    {
        return reply.IsOk
            ? reply.Attributes.Text("state") switch
            {
                "enabled" or "enabling" => true,
                "disabled" or "disabling" => false,
                _ => null,
            }
            : null;
    }

    /// <summary>
    /// Whether the domain has a pending order of one of the given types.
    /// Null where the reply is not a success, or where no matching order was
    /// found but a pending order could not be read.
    /// </summary>
    public static bool? HasPendingOrder(
        OpenSrsReply reply,
        OpenSrsDomainName name,
        IReadOnlyCollection<string> types)
    {
        if (!reply.IsOk)
        {
            return null;
        }

        // This only matters if no matching order is found later in the list.
        bool unreadable = false;

        // A missing 'orders' list, or entries that are not associations, count as no orders.
        foreach (OpenSrsAssoc order in reply.Attributes.List("orders")?.Items.OfType<OpenSrsAssoc>()
            ?? Array.Empty<OpenSrsAssoc>())
        {
            string status = order.Text("status");

            // Orders with no status or another status never count, even for this domain.
            if (status is null || !PendingOrderStatuses.Contains(status))
            {
                continue;
            }

            string type = order.Text("type");
            string domain = order.Text("domain");

            if (type is null || domain is null)
            {
                // A pending order that names no type or domain may concern
                // this domain, so a plain 'no' cannot be given.
                unreadable = true;
            }
            else if (types.Contains(type)
                && string.Equals(domain, name.Value, StringComparison.OrdinalIgnoreCase))
            {
                // A match wins even after an unreadable order was seen.
                return true;
            }
        }

        return unreadable ? null : false;
    }

    /// <summary>
    /// A page of the domains expiring in the window the registry was asked
    /// about, and whether it has further pages.
    /// Null when the reply, or any entry in it, is not one the registry
    /// would give.
    /// </summary>
    public static OpenSrsListedPage ExpiringDomains(OpenSrsReply reply)
    {
        // The remainder must be exactly '1' or '0'. It is the only sign of further pages, so a
        // page without it is refused.
        string remainder = reply.IsOk ? reply.Attributes.Text("remainder") : null;

        if (remainder is null
            || remainder is not ("1" or "0"))
        {
            return null;
        }

        List<OpenSrsListedDomain> domains = [];

        OpenSrsList list = reply.Attributes.List("exp_domains");

        // An absent list is an empty page, but an 'exp_domains' of another shape is refused.
        if (list is null && reply.Attributes.Get("exp_domains") is not null)
        {
            return null;
        }

        foreach (OpenSrsValue item in list?.Items ?? [])
        {
            // The date must match yyyy-MM-dd exactly, with two-digit month and day and no time
            // part.
            if (item is not OpenSrsAssoc entry
                || entry.Text("name") is not { } text
                || OpenSrsDomainName.Parse(text) is not { } name
                || !DateOnly.TryParseExact(
                    entry.Text("expiredate"),
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateOnly expires))
            {
                // A name or a date the registry would not give,
                // rather than one left out of the page.
                return null;
            }

            domains.Add(new OpenSrsListedDomain(name, expires));
        }

        return new OpenSrsListedPage(domains, remainder == "1");
    }

    /// <summary>
    /// The available names the registry suggests, in the order it gives them
    /// and without repeats, or null when the reply or any entry in it is not
    /// one the registry would give.
    /// </summary>
    public static IReadOnlyList<OpenSrsDomainName> Suggestions(OpenSrsReply reply)
    {
        if (!reply.IsOk)
        {
            return null;
        }

        List<OpenSrsDomainName> suggestions = [];

        // A missing 'suggestion' association or 'items' list gives an empty list, not null.
        foreach (OpenSrsValue value in reply.Attributes.Assoc("suggestion")
            ?.List("items")?.Items ?? [])
        {
            if (value is not OpenSrsAssoc item
                || item.Text("domain") is not { } text
                || item.Text("status") is not { } status
                || OpenSrsDomainName.Parse(text) is not { } name)
            {
                // A suggestion the registry would not give,
                // rather than one left out of the list.
                return null;
            }

            // Names that are not available are skipped, not refused. The first occurrence keeps
            // its place, and repeats are found by exact, case-sensitive comparison of Value.
            if (status == "available"
                && suggestions.All(known => known.Value != name.Value))
            {
                suggestions.Add(name);
            }
        }

        return suggestions;
    }
}
