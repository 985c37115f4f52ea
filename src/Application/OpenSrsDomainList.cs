using System.Globalization;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// One page of the domains on an OpenSRS account, for the host panel to present when it goes hunting for domains to
/// bring under its own control: the domains expiring across a window that reaches ten years ahead and four hundred
/// days behind.
/// </summary>
/// <remarks>
/// Cursors are page numbers from 1. No cursor is the first page; a cursor that is no such number is refused.
/// </remarks>
internal sealed class OpenSrsDomainList
{
    /// <summary>The first page, and the one read where no cursor is given.</summary>
    private const int FirstPage = 1;

    /// <summary>How many days behind today the window reaches, so that domains lately expired are still listed.</summary>
    private const int LookBackDays = 400;

    private readonly IOpenSrsApi _api;

    private readonly TimeProvider _time;

    public OpenSrsDomainList(IOpenSrsApi api, TimeProvider time)
    {
        _api = api;
        _time = time;
    }

    public async Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListAsync(
        RegistrarDomainListContext context,
        CancellationToken ct)
    {
        var account = OpenSrsConnections.From(context.Connection);

        if (account is null)
        {
            return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Denied);
        }

        // A cursor that is no page number is refused rather than guessed at.
        if (!TryReadPage(context.Cursor, out var page))
        {
            return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Unsupported);
        }

        // Today is taken in UTC through the injected clock, so the window does not shift with the
        // server's time zone.
        var today = DateOnly.FromDateTime(_time.GetUtcNow().UtcDateTime);

        // For a day D, the window runs from D minus 400 days to D plus ten years plus one day.
        // AddYears on 29 February lands on 28 February.
        var command = OpenSrsCommands.ExpiringDomains(
            today.AddDays(-LookBackDays), today.AddYears(OpenSrsLimits.MaxYears).AddDays(1), page);

        // This is the plain send, not the success-checking one. A reply the reader cannot
        // interpret throws Undecided, carrying the response code.
        var reply = await _api.SendAsync(account, command, ct);

        var listed = OpenSrsReplyReader.ExpiringDomains(reply);

        if (listed is null)
        {
            throw OpenSrsApiException.Undecided(OpenSrsAction.GetDomainsByExpireDate, reply.ResponseCode);
        }

        // The domain name serves as both identifier and display name. Expiry becomes midnight UTC
        // on the expiry date.
        var domains = listed.Domains
            .Select(domain => new RegistrarListedDomain(
                new RegistrarDomain(domain.Name.Value, domain.Name.Value),
                new DateTimeOffset(domain.ExpiresOn.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero)))
            .ToList();

        // A next cursor is given only while the reply says more remain; null ends the listing.
        var next = listed.HasMore ? (page + 1).ToString(CultureInfo.InvariantCulture) : null;

        return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Done(new RegistrarDomainPage(domains, next));
    }

    /// <summary>
    /// Nothing but digits, and anywhere from 1 up — a cursor of 0 is no page at all. No cursor is read as the first
    /// page.
    /// </summary>
    private static bool TryReadPage(string? cursor, out int page)
    {
        // Set before parsing so that a null cursor leaves page 1; a failed parse returns false
        // anyway.
        page = FirstPage;

        // NumberStyles.None rejects signs, spaces and separators, so "+2", " 2" and "1,000" are
        // refused, while "007" reads as 7. A digit string too long for int also fails and is
        // refused.
        return cursor is null
               || (int.TryParse(cursor, NumberStyles.None, CultureInfo.InvariantCulture, out page) && page >= FirstPage);
    }
}
