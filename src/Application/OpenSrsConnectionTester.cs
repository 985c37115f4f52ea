/*
 * Tests a registrar connection by building OpenSRS settings from it and sending a balance query to
 * the gateway. An OK reply means connected. A non-OK reply, or an API failure other than
 * authentication, is logged and reported as rejected, while an authentication failure is reported
 * as such.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

internal sealed class OpenSrsConnectionTester(IOpenSrsApi api, ILogger logger)
{
    private readonly IOpenSrsApi _api = api;
    private readonly ILogger _logger = logger;

    public async Task<PanelConnectionTestResult> TestAsync(RegistrarTestConnectionContext context, CancellationToken ct)
    {
        OpenSrsConnection? connection = OpenSrsConnections.From(context.Connection);
        // Settings that cannot form a connection fail here, before any request is made.
        if (connection is null) return PanelConnectionTestResult.Failed(PanelConnectionOutcome.InvalidConfiguration);

        // Only OpenSrsApiException is caught here; any other exception type propagates to the
        // caller.
        try
        {
            // Only the reply's OK flag is used; the balance it carries is not read.
            OpenSrsReply reply = await _api.SendAsync(connection, OpenSrsCommands.Balance(), ct);
            if (reply.IsOk) return PanelConnectionTestResult.Connected();
            _logger.LogWarning("The OpenSRS connection test was answered with response code {ResponseCode}.", reply.ResponseCode);
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.Rejected);
        }
        catch (OpenSrsApiException ex) when (ex.Failure == OpenSrsApiFailure.Authentication)
        {
            // The exception filter sends only authentication failures here, ahead of the general
            // catch below, and this branch logs nothing.
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.AuthenticationFailed);
        }
        catch (OpenSrsApiException ex)
        {
            _logger.LogWarning("The OpenSRS connection test failed ({Failure}).", ex.Failure);
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.Rejected);
        }
    }
}
