using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Resolves a domain we already hold before an operation on it runs, and otherwise refuses: Denied where the
/// connection is no OpenSRS account, NotFound where the domain name does not parse or is not on the account.
/// </summary>
internal sealed class OpenSrsDomainGate
{
    private readonly OpenSrsDirectory _directory;

    public OpenSrsDomainGate(OpenSrsDirectory directory)
    {
        _directory = directory;
    }

    /// <summary>
    /// Runs <paramref name="change"/> on the domain we hold, or refuses with the reason it could not be resolved.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> ChangeAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        Func<OpenSrsHeldDomain, Task<OperationResult<RegistrarRefusalReason>>> change,
        CancellationToken ct)
    {
        var resolution = await ResolveAsync(connection, domain, ct);

        // The callback's own result passes through unchanged; it never runs for a domain that did
        // not resolve.
        if (resolution.Held is { } held)
        {
            return await change(held);
        }

        // An unparseable name and a name not on the account both come out as NotFound; only a
        // connection that is no OpenSRS account gives Denied.
        return resolution.IsDenied
            ? OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Denied)
            : OperationResult<RegistrarRefusalReason>.NotFound();
    }

    /// <summary><see cref="ChangeAsync"/>, for an operation that reads rather than changes.</summary>
    public async Task<ValueResult<T, RegistrarRefusalReason>> ReadAsync<T>(
        RegistrarConnection connection,
        RegistrarDomain domain,
        Func<OpenSrsHeldDomain, Task<ValueResult<T, RegistrarRefusalReason>>> read,
        CancellationToken ct)
        where T : class
    {
        var resolution = await ResolveAsync(connection, domain, ct);

        if (resolution.Held is { } held)
        {
            return await read(held);
        }

        return resolution.IsDenied
            ? ValueResult<T, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Denied)
            : ValueResult<T, RegistrarRefusalReason>.NotFound();
    }

    /// <summary>The domain as held on an OpenSRS account, or the reason it cannot be found there.</summary>
    private async Task<OpenSrsResolution> ResolveAsync(
        RegistrarConnection connection, RegistrarDomain domain, CancellationToken ct)
    {
        // The account is checked first, so a foreign connection is Denied even when the name would
        // not parse.
        var account = OpenSrsConnections.From(connection);

        if (account is null)
        {
            return OpenSrsResolution.Denied();
        }

        var name = OpenSrsDomainName.Parse(domain.Name);

        if (name is null)
        {
            return OpenSrsResolution.Missing();
        }

        // This is reached only with an account and a parsed name, so a bad name never triggers a
        // lookup.
        var found = await _directory.FindAsync(account, name, ct);

        return found is null ? OpenSrsResolution.Missing() : OpenSrsResolution.Found(new OpenSrsHeldDomain(account, name, found));
    }
}
