using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// The available names OpenSRS suggests for a query across the asked TLDs, at most
/// <see cref="OpenSrsLimits.MaxSuggestions"/> of them.
/// </summary>
internal sealed class OpenSrsSuggestions
{
    private readonly IOpenSrsApi _api;

    public OpenSrsSuggestions(IOpenSrsApi api)
    {
        _api = api;
    }

    public async Task<ValueResult<IReadOnlyList<string>, RegistrarRefusalReason>> SuggestAsync(
        RegistrarSuggestionContext context,
        CancellationToken ct)
    {
        var account = OpenSrsConnections.From(context.Connection);

        if (account is null)
        {
            return ValueResult<IReadOnlyList<string>, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Denied);
        }

        var command = OpenSrsCommands.NameSuggest(context.Query, context.Tlds, OpenSrsLimits.MaxSuggestions);
        var reply = await _api.SendAsync(account, command, ct);

        // A reply the reader cannot interpret throws Undecided, carrying the response code.
        var suggested = OpenSrsReplyReader.Suggestions(reply)
            ?? throw OpenSrsApiException.Undecided(OpenSrsAction.NameSuggest, reply.ResponseCode);

        return ValueResult<IReadOnlyList<string>, RegistrarRefusalReason>.Done(
            suggested.Select(name => name.Value).ToList());
    }
}
