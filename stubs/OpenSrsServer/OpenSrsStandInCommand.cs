// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>A command as received: action, object and attributes.</summary>
public sealed record OpenSrsStandInCommand(string Action, string Target, Dictionary<string, object> Attributes);
