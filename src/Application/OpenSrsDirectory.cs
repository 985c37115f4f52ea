using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Reports how a connection stands with the gateway. A reply the plugin cannot read is never
/// reported as a rejection: the caller then keeps its own records and tries again, rather than
/// concluding the connection lost a domain it still holds.
/// </summary>
internal sealed class OpenSrsDirectory(IOpenSrsApi api)
{
    private readonly IOpenSrsApi _api = api;

    /// <summary>
    /// The held domain, or null when the connection does not sponsor it, the name is unknown,
    /// or its TLD is not serviced — a plugin may only ever surface its own sponsored domains.
    /// </summary>
    public async Task<OpenSrsDomainInfo?> FindAsync(OpenSrsConnection connection, OpenSrsDomainName name, CancellationToken ct)
    {
        var command = OpenSrsCommands.Get(name, OpenSrsGetType.AllInfo);
        OpenSrsReply reply = await _api.SendAsync(connection, command, ct);
        if (reply.IsOk)
        {
            // A successful reply that cannot be parsed throws rather than reading as "not held".
            OpenSrsDomainInfo info = OpenSrsDomainInfo.From(reply) ?? throw OpenSrsApiException.Incomplete(command.Action);
            // A domain held by another reseller is reported the same way as an unknown name.
            return info.IsSponsored ? info : null;
        }

        // Only these two codes mean the domain is absent. Any other failure throws as undecided,
        // so an unreadable reply is never taken as losing the domain.
        if (!reply.IsSuccess && reply.IsAnyOf(OpenSrsResponseCode.ObjectMissing, OpenSrsResponseCode.TldNotServiced))
            return null;
        throw OpenSrsApiException.Undecided(command.Action, reply.ResponseCode);
    }
}
