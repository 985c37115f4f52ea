// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>A transfer a reseller asked for, and the order that carries it.</summary>
public sealed class OpenSrsStandInTransfer
{
    public required string Reseller { get; init; }

    public required string Domain { get; init; }

    public required OpenSrsStandInOrder Order { get; init; }

    public required string Status { get; set; }
}
