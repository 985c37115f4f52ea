using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>The rules the jobs rest on: names, connections, held contacts and refusals.</summary>
public sealed class RuleTests
{
    [Fact]
    public void DomainName_parses_to_lower_case_ascii_and_refuses_what_is_no_domain()
    {
        Assert.Equal("example.com", OpenSrsDomainName.Parse(" Example.COM. ")!.Value);
        Assert.Equal("xn--bcher-kva.de", OpenSrsDomainName.Parse("bücher.de")!.Value);
        Assert.Null(OpenSrsDomainName.Parse("localhost"));
        Assert.Null(OpenSrsDomainName.Parse("a..com"));
        Assert.Null(OpenSrsDomainName.Parse("-a.com"));
        Assert.Null(OpenSrsDomainName.Parse("a_b.com"));
        Assert.Null(OpenSrsDomainName.Parse(new string('a', 64) + ".com"));
    }

    [Fact]
    public void Connections_take_the_host_of_the_mode_and_refuse_any_other()
    {
        Assert.Equal(OpenSrsHosts.Test, OpenSrsConnections.From(new RegistrarConnection("alice", "key", " ", true))!.Endpoint);
        Assert.Equal(OpenSrsHosts.Live, OpenSrsConnections.From(new RegistrarConnection("alice", "key", null, false))!.Endpoint);
        Assert.Null(OpenSrsConnections.From(new RegistrarConnection("alice", "key", "https://elsewhere.example:55443/", false)));
        Assert.Null(OpenSrsConnections.From(new RegistrarConnection("alice", "key", OpenSrsHosts.Live.ToString(), true)));
        Assert.Null(OpenSrsConnections.From(new RegistrarConnection("alice", "  ", null, true)));
        Assert.Null(OpenSrsConnections.From(new RegistrarConnection("al\u00efce", "key", null, true)));
    }

    [Fact]
    public void IsHeld_compares_trimmed_contacts_and_counts_a_role_not_asked_as_held()
    {
        var contact = StandIn.Contact;
        var held = OpenSrsContactMapper.ToOpenSrs(contact);

        Assert.True(OpenSrsContactMapper.IsHeld(null, null));
        Assert.False(OpenSrsContactMapper.IsHeld(contact, null));
        Assert.True(OpenSrsContactMapper.IsHeld(contact with { City = " London ", Organization = " " }, held));
        Assert.False(OpenSrsContactMapper.IsHeld(contact with { City = "Paris" }, held));
        Assert.False(OpenSrsContactMapper.IsHeld(contact, held.With("first_name", OpenSrsAssoc.Empty)));
        Assert.True(OpenSrsContactMapper.IsHeld(
            contact with { Phone = "0207", PhoneNumber = new PhoneNumber(44, "2071234567") }, held));
    }

    [Fact]
    public void Refusals_name_the_reason_a_code_means_in_its_scope()
    {
        Assert.Equal(RegistrarRefusalReason.TldNotSupported, OpenSrsRefusals.For(OpenSrsRefusalScope.Renew, 701));
        Assert.Equal(RegistrarRefusalReason.InsufficientFunds, OpenSrsRefusals.For(OpenSrsRefusalScope.Transfer, 440));
        Assert.Equal(RegistrarRefusalReason.Taken, OpenSrsRefusals.For(OpenSrsRefusalScope.Register, 485));
        Assert.Equal(RegistrarRefusalReason.AuthorisationRequired, OpenSrsRefusals.For(OpenSrsRefusalScope.Transfer, 487));
        Assert.Equal(RegistrarRefusalReason.RegistryLockEnabled, OpenSrsRefusals.For(OpenSrsRefusalScope.Transfer, 552));
        Assert.Equal(RegistrarRefusalReason.ContactRejected,
            OpenSrsRefusals.For(OpenSrsRefusalScope.Contact, new OpenSrsReply(false, 599, OpenSrsAssoc.Empty)));
        Assert.Null(OpenSrsRefusals.For(OpenSrsRefusalScope.Contact, 701));
        Assert.Null(OpenSrsRefusals.For(OpenSrsRefusalScope.Transfer, 485));
        Assert.Null(OpenSrsRefusals.For(OpenSrsRefusalScope.Register, 500));
    }
}
