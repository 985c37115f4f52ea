/*
 * Checks how OpenSrsReplyReader turns a parsed OpenSrsReply (success flag, response code and
 * attributes) into outcomes for lookups, registrations, pending orders, expiring domains and
 * suggestions. Replies are built by hand with Ok and Items, so each case pins one combination of
 * code and attributes to its reading. Anything the reader cannot place is shown to come back as
 * Undecided or null rather than as a guess.
 */
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>How the registry's replies are read.</summary>
public sealed class ReplyReaderTests
{
    private static readonly OpenSrsDomainName Name = OpenSrsDomainName.Parse("example.com")!;

    /// <summary>
    /// The code defaults to 200, and tests override it where the code decides the outcome.
    /// </summary>
    private static OpenSrsReply Ok(OpenSrsAssoc attributes, int code = 200) => new(true, code, attributes);

    private static OpenSrsList Items(params OpenSrsAssoc[] items) => new(items);

    [Fact]
    public void Lookup_reads_each_outcome_from_code_and_status()
    {
        var available = OpenSrsAssoc.Empty.With("status", "available");
        // Code and status must agree: 210 with status available is Available, while the same
        // status under 211 is Undecided, and a reason of Premium Name turns it into Premium.
        Assert.Equal(OpenSrsLookupOutcome.Available, OpenSrsReplyReader.Lookup(Ok(available, 210)));
        Assert.Equal(OpenSrsLookupOutcome.Premium, OpenSrsReplyReader.Lookup(Ok(available.With("reason", "Premium Name"), 210)));
        Assert.Equal(OpenSrsLookupOutcome.Taken, OpenSrsReplyReader.Lookup(Ok(OpenSrsAssoc.Empty.With("status", "taken"), 211)));
        Assert.Equal(OpenSrsLookupOutcome.WaitingRegistration, OpenSrsReplyReader.Lookup(Ok(OpenSrsAssoc.Empty, 221)));
        // A failed reply with 701 is NotServiced, while a failed reply with 465 stays Undecided.
        Assert.Equal(OpenSrsLookupOutcome.NotServiced, OpenSrsReplyReader.Lookup(new OpenSrsReply(false, 701, OpenSrsAssoc.Empty)));
        Assert.Equal(OpenSrsLookupOutcome.Undecided, OpenSrsReplyReader.Lookup(Ok(available, 211)));
        Assert.Equal(OpenSrsLookupOutcome.Undecided, OpenSrsReplyReader.Lookup(new OpenSrsReply(false, 465, OpenSrsAssoc.Empty)));
    }

    [Fact]
    public void Registration_reads_completed_pending_queued_and_rejected()
    {
        // An id means Completed, and code 250 or an async_reason means Pending. A forced_pending
        // means Queued unless it is "0", and an otherwise empty 210 reply is Undecided.
        Assert.Equal(OpenSrsRegistrationOutcome.Completed, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty.With("id", "1"))));
        Assert.Equal(OpenSrsRegistrationOutcome.Pending, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty, 250)));
        Assert.Equal(OpenSrsRegistrationOutcome.Pending, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty.With("async_reason", "x"))));
        Assert.Equal(OpenSrsRegistrationOutcome.Queued, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty.With("forced_pending", "x"))));
        Assert.Equal(OpenSrsRegistrationOutcome.Completed, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty.With("forced_pending", "0"))));
        Assert.Equal(OpenSrsRegistrationOutcome.Rejected, OpenSrsReplyReader.Registration(new OpenSrsReply(false, 485, OpenSrsAssoc.Empty)));
        Assert.Equal(OpenSrsRegistrationOutcome.Undecided, OpenSrsReplyReader.Registration(Ok(OpenSrsAssoc.Empty, 210)));
    }

    [Fact]
    public void HasPendingOrder_finds_a_pending_order_of_the_types_and_is_undecided_past_an_unreadable_one()
    {
        OpenSrsReply Orders(params OpenSrsAssoc[] orders) => Ok(OpenSrsAssoc.Empty.With("orders", Items(orders)));
        OpenSrsAssoc Order(string type, string status, string domain = "EXAMPLE.com") =>
            OpenSrsAssoc.Empty.With("type", type).With("status", status).With("domain", domain);
        string[] types = ["new"];

        // The order's domain is matched regardless of case, and only types in the list count. A
        // status of waiting counts as pending.
        Assert.True(OpenSrsReplyReader.HasPendingOrder(Orders(Order("new", "waiting")), Name, types));
        Assert.False(OpenSrsReplyReader.HasPendingOrder(Orders(Order("new", "completed"), Order("transfer", "pending")), Name, types));
        Assert.False(OpenSrsReplyReader.HasPendingOrder(Orders(Order("new", "pending", "other.com")), Name, types));
        // An order without a type or domain cannot be read, so the answer is null, the same as for
        // a failed reply.
        Assert.Null(OpenSrsReplyReader.HasPendingOrder(Orders(OpenSrsAssoc.Empty.With("status", "pending")), Name, types));
        Assert.Null(OpenSrsReplyReader.HasPendingOrder(new OpenSrsReply(false, 465, OpenSrsAssoc.Empty), Name, types));
    }

    [Fact]
    public void ExpiringDomains_reads_a_page_and_refuses_one_the_registry_would_not_give()
    {
        OpenSrsReply Page(string remainder, string day) => Ok(OpenSrsAssoc.Empty.With("remainder", remainder)
            .With("exp_domains", Items(OpenSrsAssoc.Empty.With("name", "example.com").With("expiredate", day))));

        // A remainder of 1 means more pages and 0 means none, while 2 refuses the page. The expiry
        // must be a date alone, so a date with a time refuses the whole page.
        var page = OpenSrsReplyReader.ExpiringDomains(Page("1", "2030-02-03"));
        Assert.True(page!.HasMore);
        Assert.Equal(("example.com", new DateOnly(2030, 2, 3)), (page.Domains[0].Name.Value, page.Domains[0].ExpiresOn));
        Assert.False(OpenSrsReplyReader.ExpiringDomains(Page("0", "2030-02-03"))!.HasMore);
        Assert.Null(OpenSrsReplyReader.ExpiringDomains(Page("2", "2030-02-03")));
        Assert.Null(OpenSrsReplyReader.ExpiringDomains(Page("0", "2030-02-03 10:00:00")));
        // A reply without an exp_domains list reads as an empty page, not as a refusal.
        Assert.Empty(OpenSrsReplyReader.ExpiringDomains(Ok(OpenSrsAssoc.Empty.With("remainder", "0")))!.Domains);
    }

    [Fact]
    public void Suggestions_keep_available_names_once_in_order_and_refuse_an_unreadable_entry()
    {
        OpenSrsReply Suggested(params OpenSrsAssoc[] items) =>
            Ok(OpenSrsAssoc.Empty.With("suggestion", OpenSrsAssoc.Empty.With("items", Items(items))));
        OpenSrsAssoc Item(string domain, string status) => OpenSrsAssoc.Empty.With("domain", domain).With("status", status);

        var names = OpenSrsReplyReader.Suggestions(Suggested(
            Item("b.com", "available"), Item("a.com", "taken"), Item("c.net", "available"), Item("b.com", "available")));
        // Only available names are kept, each once, in the order first seen. A single unparseable
        // name makes the whole result null.
        Assert.Equal(["b.com", "c.net"], names!.Select(name => name.Value));
        Assert.Null(OpenSrsReplyReader.Suggestions(Suggested(Item("not a name", "available"))));
        Assert.Null(OpenSrsReplyReader.Suggestions(new OpenSrsReply(false, 465, OpenSrsAssoc.Empty)));
    }
}
