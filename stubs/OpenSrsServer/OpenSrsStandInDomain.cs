// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>A registered domain as the stand-in holds it.</summary>
public sealed class OpenSrsStandInDomain
{
    public required string Name { get; init; }

    public required string Sponsor { get; set; }

    public DateTime ExpiresAt { get; set; }

    public bool AutoRenew { get; set; }

    public bool LetExpire { get; set; }

    public List<string> Nameservers { get; set; } = [];

    /// <summary>The contacts by role: owner, admin, billing and maybe tech.</summary>
    public Dictionary<string, object> Contacts { get; set; } = [];

    public bool Locked { get; set; }

    public bool WhoisPrivacy { get; set; }

    public required string AuthCode { get; init; }

    /// <summary>The DNS zone: each record type with its items.</summary>
    public Dictionary<string, object> Zone { get; set; } = [];
}
