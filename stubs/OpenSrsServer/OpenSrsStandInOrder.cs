// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>An order a reseller placed: new or transfer, with its status.</summary>
public sealed class OpenSrsStandInOrder
{
    public required int Id { get; init; }

    public required string Reseller { get; init; }

    public required string Type { get; init; }

    public required string Domain { get; init; }

    public required string Status { get; set; }
}
