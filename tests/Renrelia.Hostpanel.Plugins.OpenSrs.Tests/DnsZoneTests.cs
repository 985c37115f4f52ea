/*
 * Checks how OpenSrsDnsZone turns registrar DNS records into the protocol's nested assoc form and
 * reads that form back from a reply. It also covers which record kinds and values are refused, and
 * what Matches ignores when comparing two records. Read wraps a records assoc in a successful
 * reply with a nameservers_ok flag, so every read goes through OpenSrsDnsZone.From the same way a
 * reply from the registry would.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>The zone as the protocol carries it, written and read back.</summary>
public sealed class DnsZoneTests
{
    /// <summary>
    /// The served flag defaults to "1". The tests show that "0" reads as not served, and other text
    /// such as "maybe" makes From return null.
    /// </summary>
    private static OpenSrsDnsZone? Read(OpenSrsAssoc records, string served = "1") =>
        OpenSrsDnsZone.From(new OpenSrsReply(true, 200, OpenSrsAssoc.Empty.With("nameservers_ok", served).With("records", records)));

    [Fact]
    public void Each_kind_is_written_and_read_back()
    {
        RegistrarDnsRecord[] records =
        [
            new(null, RegistrarDnsRecordType.A, "@", "192.0.2.1", 0, null),
            new(null, RegistrarDnsRecordType.Aaaa, "www", "2001:db8::1", 0, null),
            new(null, RegistrarDnsRecordType.Cname, "docs", "example.org", 0, null),
            new(null, RegistrarDnsRecordType.Mx, "@", "mail.example.org", 0, 10),
            new(null, RegistrarDnsRecordType.Srv, "_sip._tcp", "20 5060 sip.example.org", 0, 5),
            new(null, RegistrarDnsRecordType.Txt, "@", "v=spf1 -all", 0, null),
        ];

        var attribute = OpenSrsDnsZone.ToAttribute(records)!;
        // The SRV value is split into weight, port and hostname, and the record's priority becomes
        // its own field. So a value of "20 5060 host" with priority 5 yields the four fields
        // checked next.
        var srv = Assert.IsType<OpenSrsAssoc>(Assert.Single(attribute.List("SRV")!.Items));
        Assert.Equal(["5", "20", "5060", "sip.example.org"], new[] { "priority", "weight", "port", "hostname" }.Select(srv.Text));
        // The apex host "@" is written as an empty subdomain.
        Assert.Equal("", Assert.IsType<OpenSrsAssoc>(Assert.Single(attribute.List("A")!.Items)).Text("subdomain"));

        var zone = Read(attribute)!;
        Assert.True(zone.ServedByOpenSrs);
        // The round trip must give back every record unchanged, including the TTL of 0 and a
        // priority only on MX and SRV.
        Assert.Equal(records, zone.Records);
    }

    [Fact]
    public void A_kind_or_value_the_protocol_does_not_carry_is_refused()
    {
        var ns = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Ns, "@", "ns.example.org", 0, null);
        Assert.False(OpenSrsDnsZone.IsSupported(ns.Type));
        Assert.False(OpenSrsDnsZone.IsWritable(ns));
        // An SRV value with only two parts is refused, an MX without a priority is refused, and an
        // A record that carries a priority is refused too.
        Assert.False(OpenSrsDnsZone.IsWritable(new(null, RegistrarDnsRecordType.Srv, "_x", "10 sip.example.org", 0, 5)));
        Assert.False(OpenSrsDnsZone.IsWritable(new(null, RegistrarDnsRecordType.Mx, "@", "mail.example.org", 0, null)));
        Assert.False(OpenSrsDnsZone.IsWritable(new(null, RegistrarDnsRecordType.A, "@", "192.0.2.1", 0, 5)));
        Assert.Null(OpenSrsDnsZone.ToAttribute([ns]));
        Assert.Null(Read(OpenSrsAssoc.Empty.With("NS", new OpenSrsList([]))));
        Assert.Null(Read(OpenSrsAssoc.Empty, "maybe"));
        Assert.False(Read(OpenSrsAssoc.Empty, "0")!.ServedByOpenSrs);
    }

    [Fact]
    public void Matches_ignores_host_case_the_root_dot_and_the_ttl_but_not_the_priority()
    {
        var mx = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Mx, "", "Mail.Example.org.", 3600, 10);
        // A blank or padded "@" host equals the empty host, and case and a trailing root dot in
        // the value are ignored. The TTL may differ, but a different priority never matches.
        Assert.True(OpenSrsDnsZone.Matches(mx, mx with { Host = " @ ", Value = "mail.example.org", Ttl = 0 }));
        Assert.False(OpenSrsDnsZone.Matches(mx, mx with { Priority = 20 }));
        var txt = new RegistrarDnsRecord(null, RegistrarDnsRecordType.Txt, "@", "Key=Value.", 0, null);
        // TXT values are compared as written, so case and a trailing dot count.
        Assert.False(OpenSrsDnsZone.Matches(txt, txt with { Value = "key=value" }));
    }
}
