using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;

/// <summary>The low-level OpenSRS XCP API client: envelope and body construction, transport, parsing, and one retry on a dropped connection.</summary>
internal interface IOpenSrsApi
{
    /// <summary>Sends one registry command over a resolved connection and returns the parsed reply.</summary>
    /// <param name="connection">The registry host and credentials to send the request to.</param>
    /// <param name="command">The command to send, with its action, target object, and attributes.</param>
    /// <param name="ct">A token that cancels the in-flight request.</param>
    Task<OpenSrsReply> SendAsync(OpenSrsConnection connection, OpenSrsCommand command, CancellationToken ct);
}
