using Hostpanel.Sdk.Plugins.Http;
using Microsoft.Extensions.Logging.Abstractions;
using OpenSrsServer;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;
using Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>
/// The plugin's API client to the stand-in, except that every transfer check comes back as the
/// supplier reporting no service, which the stand-in itself never does.
/// </summary>
internal sealed class UnservedTransferCheck(Uri address) : IOpenSrsApi
{
    private readonly OpenSrsApiClient _api = new(new OpenSrsStandInTransport(address), new PluginHttp(), NullLogger.Instance);

    /// <summary>The orders service as the provider makes it, over this client.</summary>
    public OpenSrsOrders Orders => new(this, new OpenSrsDirectory(this));

    public async Task<OpenSrsReply> SendAsync(OpenSrsConnection connection, OpenSrsCommand command, CancellationToken ct)
    {
        var reply = await _api.SendAsync(connection, command, ct);
        return command.Action == OpenSrsAction.CheckTransfer
            ? reply with { Attributes = reply.Attributes.With("noservice", "1") }
            : reply;
    }
}
