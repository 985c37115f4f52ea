/*
 * Drives each job of the IRegistrarPort taken from the shared StandIn fixture, with contexts built
 * the way the host builds them, and asserts the status, refusal reason or value each job returns.
 * Names come from NewName so that tests sharing the fixture do not collide. HeldAsync registers a
 * name first, because most jobs need a domain the reseller already holds. Calls made under another
 * reseller or with another key check account scoping and authentication, and repeated calls check
 * that a rerun reports AlreadyDone rather than Done. UnservedTransferCheck points Orders at the
 * fixture's Address to show where an exception, not NotFound, is the outcome.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using static Renrelia.Hostpanel.Plugins.OpenSrs.Tests.StandIn;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>Each job of the registrar port, called as the host calls it, against the OpenSRS stand-in.</summary>
public sealed class JobTests(StandIn standIn) : IClassFixture<StandIn>
{
    private static readonly CancellationToken None = CancellationToken.None;
    private readonly IRegistrarPort _port = standIn.Port;

    /// <summary>
    /// The TTL of 3600 is set on purpose: records read back from the zone carry a TTL of 0, which
    /// is why expected records use with { Ttl = 0 }.
    /// </summary>
    private static RegistrarDnsRecord A(string host, string value) => new(null, RegistrarDnsRecordType.A, host, value, 3600, null);

    /// <summary>
    /// Registers a fresh name under the given reseller and TLD and fails at once unless
    /// registration is Done, so no test starts from a half-held name.
    /// </summary>
    private async Task<string> HeldAsync(string reseller = "alice", string tld = "com")
    {
        string name = NewName(tld);
        Assert.Equal(ResultStatus.Done, (await standIn.RegisterAsync(name, reseller)).Status);
        return name;
    }

    /// <summary>
    /// Always reads as the same reseller, so it only suits names that HeldAsync registered under
    /// its default.
    /// </summary>
    private async Task<IReadOnlyList<RegistrarDnsRecord>> RecordsAsync(string name) =>
        (await _port.GetDnsRecordsAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None)).Value!;

    [Fact]
    public async Task TestConnection_connects_and_reports_a_wrong_key()
    {
        // The same account with a different key must come back as AuthenticationFailed, not as
        // some other failure to connect.
        Assert.Equal(PanelConnectionOutcome.Connected,
            (await _port.TestConnectionAsync(new RegistrarTestConnectionContext(As("alice")), None)).Outcome);
        Assert.Equal(PanelConnectionOutcome.AuthenticationFailed,
            (await _port.TestConnectionAsync(new RegistrarTestConnectionContext(As("alice", "other-key")), None)).Outcome);
    }

    [Fact]
    public async Task CheckAvailability_tells_free_from_taken_and_refuses_a_tld_not_served()
    {
        string name = NewName();
        var free = await _port.CheckAvailabilityAsync(new RegistrarAvailabilityContext(As("alice"), name), None);
        Assert.True(free.Value!.Available);

        // A name held by another reseller still reads as taken, unlike GetContact, which is scoped
        // to the owner.
        await standIn.RegisterAsync(name, "bob");
        var taken = await _port.CheckAvailabilityAsync(new RegistrarAvailabilityContext(As("alice"), name), None);
        Assert.Equal(new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.Taken }, taken.Value);

        // NewName("xyz") gives a TLD the fixture does not serve, and the result carries a refusal
        // reason rather than a value.
        var unserved = await _port.CheckAvailabilityAsync(new RegistrarAvailabilityContext(As("alice"), NewName("xyz")), None);
        Assert.Equal(RegistrarRefusalReason.TldNotSupported, unserved.Reason);
    }

    [Fact]
    public async Task Register_holds_the_name_with_its_contact_and_a_rerun_is_already_done()
    {
        string name = NewName();
        var order = await standIn.RegisterAsync(name, years: 2);

        Assert.Equal(ResultStatus.Done, order.Status);
        Assert.False(order.Value!.Pending);
        // The expiry is compared by date only, two years from today in UTC.
        Assert.Equal(DateTimeOffset.UtcNow.AddYears(2).Date, order.Value.ExpiresAt!.Value.Date);
        var contact = await _port.GetContactAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None);
        Assert.Equal(Contact, contact.Value);
        // Registering the same name again is AlreadyDone, so a retried job does not fail.
        Assert.Equal(ResultStatus.AlreadyDone, (await standIn.RegisterAsync(name)).Status);
    }

    [Fact]
    public async Task Register_refuses_an_order_the_balance_does_not_cover()
    {
        // A separate StandIn with its own settings: a balance of 15 against 10 per year cannot pay
        // for two years (20), so the order is refused. The settings are set before
        // InitializeAsync, and the finally block disposes it because it is not the shared fixture.
        var poor = new StandIn { Settings = ["--Balance=15", "--PricePerYear=10"] };
        await poor.InitializeAsync();
        try
        {
            var order = await poor.RegisterAsync(NewName(), years: 2);
            Assert.Equal(RegistrarRefusalReason.InsufficientFunds, order.Reason);
        }
        finally
        {
            await poor.DisposeAsync();
        }
    }

    [Fact]
    public async Task Transfer_with_the_auth_code_is_pending_and_a_wrong_code_is_refused()
    {
        string name = await HeldAsync("bob");
        // The EPP code is read as the holding reseller and then presented by the other reseller to
        // transfer the name in.
        var code = (await _port.GetEppCodeAsync(new RegistrarDomainContext(As("bob"), DomainOf(name)), None)).Value!.Code;
        RegistrarTransferContext Transfer(string eppCode) => new(
            As("alice"), name, eppCode, new Dictionary<string, string>(), Contact, new RegistrarRoleContacts(null, null, null), false);

        Assert.Equal(RegistrarRefusalReason.AuthorisationRequired, (await _port.TransferAsync(Transfer("wrong"), None)).Reason);
        var order = await _port.TransferAsync(Transfer(code), None);
        Assert.Equal(ResultStatus.Done, order.Status);
        // A transfer is Done but Pending, because the order is accepted, not finished.
        // CheckDomainActive then reports the same pending state to the receiving reseller.
        Assert.True(order.Value!.Pending);
        var active = await _port.CheckDomainActiveAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None);
        Assert.True(active.Value!.Pending);
    }

    [Fact]
    public async Task Renew_extends_the_expiry_by_the_years_asked()
    {
        string name = await HeldAsync();
        var domain = new RegistrarDomainContext(As("alice"), DomainOf(name));
        // ExpiresAt is read before renewing so the new expiry can be checked as exactly two years
        // later, both in the renew result and in a fresh status read.
        var before = (await _port.CheckDomainActiveAsync(domain, None)).Value!.ExpiresAt!.Value;

        var renewed = await _port.RenewAsync(new RegistrarRenewContext(As("alice"), DomainOf(name), 2, null), None);

        Assert.Equal(ResultStatus.Done, renewed.Status);
        Assert.Equal(before.AddYears(2), renewed.Value!.ExpiresAt);
        Assert.Equal(before.AddYears(2), (await _port.CheckDomainActiveAsync(domain, None)).Value!.ExpiresAt);
    }

    [Fact]
    public async Task CheckDomainActive_reports_a_held_name_active_and_an_unknown_one_not_found()
    {
        string name = await HeldAsync();
        var active = await _port.CheckDomainActiveAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None);
        // A held name gives an order with Pending false. ExpiresAt is copied from the result
        // because its exact value is not known here, and it is then checked separately for being
        // present.
        Assert.Equal(new RegistrarOrder(name, active.Value!.ExpiresAt, false), active.Value);
        Assert.NotNull(active.Value.ExpiresAt);

        var unknown = new RegistrarDomainContext(As("alice"), DomainOf(NewName()));
        Assert.Equal(ResultStatus.NotFound, (await _port.CheckDomainActiveAsync(unknown, None)).Status);

        // A transfer check the supplier could not serve leaves an unknown name undecided, not not found.
        var unserved = new UnservedTransferCheck(standIn.Address).Orders;
        // The failure surfaces as an OpenSrsApiException thrown from the Orders service itself
        // rather than as a result status.
        await Assert.ThrowsAsync<OpenSrsApiException>(() => unserved.CheckDomainActiveAsync(unknown, None));
    }

    [Fact]
    public async Task CancelTransfer_cancels_a_pending_transfer_once()
    {
        string name = await HeldAsync("bob");
        var code = (await _port.GetEppCodeAsync(new RegistrarDomainContext(As("bob"), DomainOf(name)), None)).Value!.Code;
        await _port.TransferAsync(new RegistrarTransferContext(
            As("alice"), name, code, new Dictionary<string, string>(), Contact, new RegistrarRoleContacts(null, null, null), false), None);
        var domain = new RegistrarDomainContext(As("alice"), DomainOf(name));

        // The first cancel is Done and the second AlreadyDone. Afterwards the name is NotFound for
        // the reseller that had asked to transfer it in.
        Assert.Equal(ResultStatus.Done, (await _port.CancelTransferAsync(domain, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.CancelTransferAsync(domain, None)).Status);
        Assert.Equal(ResultStatus.NotFound, (await _port.CheckDomainActiveAsync(domain, None)).Status);
        // When the transfer check cannot be served, CancelTransfer throws instead of guessing
        // whether a transfer exists.
        await Assert.ThrowsAsync<OpenSrsApiException>(() => new UnservedTransferCheck(standIn.Address).Orders.CancelTransferAsync(domain, None));
    }

    [Fact]
    public async Task GetContact_reads_the_registrant_and_another_resellers_domain_is_not_found()
    {
        string name = await HeldAsync();
        Assert.Equal(Contact, (await _port.GetContactAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None)).Value);
        // Contacts are scoped by reseller: a name held by one account reads as NotFound for
        // another.
        Assert.Equal(ResultStatus.NotFound,
            (await _port.GetContactAsync(new RegistrarDomainContext(As("bob"), DomainOf(name)), None)).Status);
    }

    [Fact]
    public async Task SetContact_changes_the_contact_once_and_a_contact_the_registry_refuses_is_rejected()
    {
        string name = await HeldAsync();
        // Changing a field and filling Address2 checks that the whole contact survives the round
        // trip through GetContact.
        var changed = Contact with { FirstName = "Grace", Address2 = "Floor 2" };
        RegistrarContactContext Change(RegistrarContact contact) => new(As("alice"), DomainOf(name), contact, new RegistrarRoleContacts(null, null, null));

        Assert.Equal(ResultStatus.Done, (await _port.SetContactAsync(Change(changed), None)).Status);
        Assert.Equal(changed, (await _port.GetContactAsync(new RegistrarDomainContext(As("alice"), DomainOf(name)), None)).Value);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.SetContactAsync(Change(changed), None)).Status);
        // An e-mail address without an at sign is refused as ContactRejected.
        var refused = await _port.SetContactAsync(Change(changed with { Email = "no-at-sign" }), None);
        Assert.Equal(RegistrarRefusalReason.ContactRejected, refused.Reason);
    }

    [Fact]
    public async Task GetDnsRecords_lists_the_zone()
    {
        string name = await HeldAsync();
        Assert.Empty(await RecordsAsync(name));
        await _port.AddDnsRecordAsync(new RegistrarDnsRecordContext(As("alice"), DomainOf(name), A("www", "192.0.2.1")), None);
        // The record added with a TTL of 3600 reads back with a TTL of 0.
        Assert.Equal([A("www", "192.0.2.1") with { Ttl = 0 }], await RecordsAsync(name));
    }

    [Fact]
    public async Task AddDnsRecord_adds_once_and_refuses_a_kind_it_does_not_carry()
    {
        string name = await HeldAsync();
        var mx = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Mx, "@", "mail.example.org", 0, 10);
        var add = new RegistrarDnsRecordContext(As("alice"), DomainOf(name), mx);

        Assert.Equal(ResultStatus.Done, (await _port.AddDnsRecordAsync(add, None)).Status);
        Assert.Equal([mx], await RecordsAsync(name));
        // Adding the same MX again is AlreadyDone. NS records are not carried, so adding one is
        // NotSupported, which agrees with OpenSrsDnsZone.IsSupported.
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.AddDnsRecordAsync(add, None)).Status);
        var ns = add with { Record = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Ns, "@", "ns.example.org", 0, null) };
        Assert.Equal(ResultStatus.NotSupported, (await _port.AddDnsRecordAsync(ns, None)).Status);
    }

    [Fact]
    public async Task UpdateDnsRecord_replaces_the_record()
    {
        string name = await HeldAsync();
        await _port.AddDnsRecordAsync(new RegistrarDnsRecordContext(As("alice"), DomainOf(name), A("www", "192.0.2.1")), None);

        // The update names the old record to find and the new record to write in its place.
        var updated = await _port.UpdateDnsRecordAsync(new RegistrarDnsRecordUpdateContext(
            As("alice"), DomainOf(name), A("www", "192.0.2.1"), A("www", "192.0.2.2")), None);

        Assert.Equal(ResultStatus.Done, updated.Status);
        Assert.Equal([A("www", "192.0.2.2") with { Ttl = 0 }], await RecordsAsync(name));
    }

    [Fact]
    public async Task DeleteDnsRecord_removes_the_record()
    {
        string name = await HeldAsync();
        var srv = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Srv, "_sip._tcp", "10 5060 sip.example.org", 0, 5);
        await _port.AddDnsRecordAsync(new RegistrarDnsRecordContext(As("alice"), DomainOf(name), srv), None);
        Assert.Equal([srv], await RecordsAsync(name));

        // The SRV record is found for deletion by its whole value and priority, the same fields
        // Matches compares.
        var deleted = await _port.DeleteDnsRecordAsync(new RegistrarDnsRecordRemovalContext(As("alice"), DomainOf(name), srv), None);

        Assert.Equal(ResultStatus.Done, deleted.Status);
        Assert.Empty(await RecordsAsync(name));
    }

    [Fact]
    public async Task SetNameservers_delegates_away_and_the_zone_is_then_not_served()
    {
        string name = await HeldAsync();
        var delegation = new RegistrarNameserversContext(As("alice"), DomainOf(name), ["ns1.example.org", "ns2.example.org"]);

        Assert.Equal(ResultStatus.Done, (await _port.SetNameserversAsync(delegation, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.SetNameserversAsync(delegation, None)).Status);
        var add = await _port.AddDnsRecordAsync(new RegistrarDnsRecordContext(As("alice"), DomainOf(name), A("www", "192.0.2.1")), None);
        // After delegating to other nameservers, the zone is no longer served, so adding an A
        // record is refused as Unsupported even though A records are otherwise carried.
        Assert.Equal(RegistrarRefusalReason.Unsupported, add.Reason);
    }

    [Fact]
    public async Task SetAutoRenew_turns_it_off_once()
    {
        string name = await HeldAsync();
        var off = new RegistrarFlagContext(As("alice"), DomainOf(name), false);
        // Each flag job reports AlreadyDone when the flag already has the value asked for.
        Assert.Equal(ResultStatus.Done, (await _port.SetAutoRenewAsync(off, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.SetAutoRenewAsync(off, None)).Status);
    }

    [Fact]
    public async Task SetWhoisPrivacy_turns_it_on_once()
    {
        string name = await HeldAsync();
        var on = new RegistrarFlagContext(As("alice"), DomainOf(name), true);
        Assert.Equal(ResultStatus.Done, (await _port.SetWhoisPrivacyAsync(on, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.SetWhoisPrivacyAsync(on, None)).Status);
    }

    [Fact]
    public async Task SetRegistrarLock_locks_once_and_a_tld_without_a_lock_is_not_supported()
    {
        string name = await HeldAsync();
        var locking = new RegistrarFlagContext(As("alice"), DomainOf(name), true);
        Assert.Equal(ResultStatus.Done, (await _port.SetRegistrarLockAsync(locking, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.SetRegistrarLockAsync(locking, None)).Status);

        // An io name is held to reach a TLD without a registrar lock. The same flag context is
        // reused with only Domain swapped.
        string io = await HeldAsync(tld: "io");
        var unsupported = await _port.SetRegistrarLockAsync(locking with { Domain = DomainOf(io) }, None);
        Assert.Equal(ResultStatus.NotSupported, unsupported.Status);
    }

    [Fact]
    public async Task InitiateOutgoingTransfer_unlocks_a_locked_domain()
    {
        string name = await HeldAsync();
        await _port.SetRegistrarLockAsync(new RegistrarFlagContext(As("alice"), DomainOf(name), true), None);
        var domain = new RegistrarDomainContext(As("alice"), DomainOf(name));

        // Unlocking the locked domain is Done. With the lock already off, the second call is
        // AlreadyDone.
        Assert.Equal(ResultStatus.Done, (await _port.InitiateOutgoingTransferAsync(domain, None)).Status);
        Assert.Equal(ResultStatus.AlreadyDone, (await _port.InitiateOutgoingTransferAsync(domain, None)).Status);
    }

    [Fact]
    public async Task GetEppCode_gives_the_domains_own_code()
    {
        string name = await HeldAsync();
        var domain = new RegistrarDomainContext(As("alice"), DomainOf(name));

        var code = await _port.GetEppCodeAsync(domain, None);

        Assert.NotEmpty(code.Value!.Code);
        // The code stays the same across reads and differs between domains, so it belongs to the
        // domain, not to the account.
        Assert.Equal(code, await _port.GetEppCodeAsync(domain, None));
        Assert.NotEqual(code, await _port.GetEppCodeAsync(domain with { Domain = DomainOf(await HeldAsync()) }, None));
    }

    [Fact]
    public async Task ListDomains_pages_through_the_account_to_the_last_page()
    {
        // A reseller of its own holds exactly three names, so names registered by other tests
        // cannot change the paging.
        string[] names = [await HeldAsync("dave"), await HeldAsync("dave"), await HeldAsync("dave")];

        var first = await _port.ListDomainsAsync(new RegistrarDomainListContext(As("dave"), null), None);
        var last = await _port.ListDomainsAsync(new RegistrarDomainListContext(As("dave"), first.Value!.NextCursor), None);

        // The first page ends with cursor "2", which is passed back unchanged to fetch the rest,
        // and a null cursor marks the last page. Names are sorted before comparing because paging
        // need not follow registration order.
        Assert.Equal("2", first.Value.NextCursor);
        Assert.Null(last.Value!.NextCursor);
        Assert.Equal(names.Order(), first.Value.Domains.Concat(last.Value.Domains).Select(listed => listed.Domain.Name).Order());
    }

    [Fact]
    public async Task SuggestDomains_suggests_available_names_only()
    {
        string taken = await HeldAsync();
        // The label before the first dot is the search word, so the taken .com name itself must be
        // left out while the .net form is offered.
        string word = taken[..taken.IndexOf('.')];

        var suggested = await _port.SuggestDomainsAsync(new RegistrarSuggestionContext(As("alice"), word, ["com", "net"]), None);

        Assert.Contains(word + ".net", suggested.Value!);
        Assert.DoesNotContain(taken, suggested.Value!);
    }
}
