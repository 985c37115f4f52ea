// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>The stand-in's settings, bound from the command line or the environment.</summary>
public sealed class OpenSrsStandInSettings
{
    /// <summary>The loopback port; 0 takes a free one.</summary>
    public int Port { get; set; } = 55443;

    /// <summary>The host name the self-signed certificate is made for: the API's test host.</summary>
    public string HostName { get; set; } = "horizon.opensrs.net";

    /// <summary>The resellers, each username with its key.</summary>
    public Dictionary<string, string> Resellers { get; set; } = new(StringComparer.Ordinal);

    /// <summary>What one year of a registration, a transfer or a renewal costs.</summary>
    public decimal PricePerYear { get; set; } = 10m;

    /// <summary>Each reseller's balance at start.</summary>
    public decimal Balance { get; set; } = 100m;

    /// <summary>How many domains a page of the expiring-domains listing holds.</summary>
    public int PageSize { get; set; } = 40;
}
