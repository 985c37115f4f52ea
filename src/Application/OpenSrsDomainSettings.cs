/*
 * Applies domain setting changes and reads through OpenSRS, each inside the gate: ChangeAsync
 * wraps writes and ReadAsync wraps the EPP code read. Each change first checks the current state
 * and returns AlreadyDone when nothing would change; it sends a modify command only otherwise. The
 * current state comes either from the held domain's lookup info or from a fresh get command. The
 * registrar-lock setting and the outgoing transfer share ApplyLockAsync, whose four-way outcome
 * each caller maps to its own result. Replies that cannot be read are thrown as
 * OpenSrsApiException out of the callback.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Enums;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Extensions;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
///     Domain settings as OpenSRS holds them: nameservers, autorenew, WHOIS privacy, the
///     registrar lock and the EPP code. Each runs on a domain held through the gate.
/// </summary>
internal sealed class OpenSrsDomainSettings
{
    private readonly IOpenSrsApi _api;
    private readonly OpenSrsDomainGate _gate;

    public OpenSrsDomainSettings(IOpenSrsApi api, OpenSrsDomainGate gate)
    {
        _api = api;
        _gate = gate;
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context,
        CancellationToken ct) =>
        _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // A null or empty wanted list is refused as NotSupported, so this path never sends a
            // command that would leave the domain with no nameservers.
            var wanted = OpenSrsNameservers.Wanted(context.Nameservers);
            if (wanted is null || wanted.Count <= 0)
                return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NotSupported);
            // The comparison is ordinal and follows list order. Held [ns1, ns2] against wanted
            // [ns2, ns1] is not equal, so the reordered list is sent as a change.
            if (held.Info.Nameservers.SequenceEqual(wanted, StringComparer.Ordinal))
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();

            await _api.SendExpectingSuccessAsync(
                    held.Connection,
                    OpenSrsCommands.AssignNameservers(held.Name, wanted),
                    ct);
            return OperationResult<RegistrarRefusalReason>.Done();
        }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context,
        CancellationToken ct) =>
        _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // Both flags must be present in the lookup info. If either is missing, Incomplete for
            // Get is thrown before anything is sent.
            var autoRenew = held.Info.AutoRenew ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.Get);
            var letExpire = held.Info.LetExpire ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.Get);
            if (autoRenew == context.Enabled)
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();

            // The third argument is true only when disabling autorenew and the lookup already had
            // LetExpire set. For example, Enabled=false with letExpire=true sends (name, false,
            // true), while enabling always passes false.
            var command = OpenSrsCommands.SetExpireAction(held.Name, context.Enabled, !context.Enabled && letExpire);
            var reply = await _api.SendAsync(held.Connection, command, ct);
            if (reply.IsOk) return OperationResult<RegistrarRefusalReason>.Done();

            // A NothingToDo reply counts as already done. Any other non-OK code throws Undecided
            // for Modify.
            return reply.Is(OpenSrsResponseCode.NothingToDo)
                ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                : throw OpenSrsApiException.Undecided(OpenSrsAction.Modify, reply.ResponseCode);
        }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context,
        CancellationToken ct) =>
        _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // Privacy state is not part of the held lookup info, so it is fetched with a separate
            // get. A reply that PrivacyEnabled cannot read throws Undecided with that reply's
            // code.
            var current = await _api.SendAsync(
                    held.Connection,
                    OpenSrsCommands.Get(held.Name, OpenSrsGetType.WhoisPrivacyState),
                    ct);
            var enabled = OpenSrsReplyReader.PrivacyEnabled(current)
                          ?? throw OpenSrsApiException.Undecided(OpenSrsAction.Get, current.ResponseCode);
            if (enabled == context.Enabled) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

            await _api.SendExpectingSuccessAsync(
                    held.Connection,
                    OpenSrsCommands.SetWhoisPrivacy(held.Name, context.Enabled),
                    ct);
            return OperationResult<RegistrarRefusalReason>.Done();
        }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context,
        CancellationToken ct) =>
        _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // For this setting, a domain without lock support reports NotSupported and a blocked
            // change is refused as RegistryLockEnabled. The default arm catches enum values
            // outside the four known outcomes.
            return await ApplyLockAsync(held, context.Enabled, ct) switch
            {
                OpenSrsLockChange.Changed => OperationResult<RegistrarRefusalReason>.Done(),
                OpenSrsLockChange.Unchanged => OperationResult<RegistrarRefusalReason>.AlreadyDone(),
                OpenSrsLockChange.Unsupported => OperationResult<RegistrarRefusalReason>.NotSupported(),
                OpenSrsLockChange.Blocked => OperationResult<RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.RegistryLockEnabled),
                _ => throw new InvalidOperationException("Not a lock change of the plugin."),
            };
        }, ct);

    /// <summary>
    ///     Unlocking on behalf of the registrant, and doing it twice is the same answer as the once.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct) =>
        _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // The unlock treats both Unsupported and Unchanged as AlreadyDone, so a repeated call
            // gives the same answer as the first. A blocked change is refused as a pending
            // transfer here rather than as a registry lock.
            return await ApplyLockAsync(held, false, ct) switch
            {
                OpenSrsLockChange.Changed => OperationResult<RegistrarRefusalReason>.Done(),
                OpenSrsLockChange.Unchanged or OpenSrsLockChange.Unsupported =>
                    OperationResult<RegistrarRefusalReason>.AlreadyDone(),
                OpenSrsLockChange.Blocked => OperationResult<RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.PendingTransferInProgress),
                _ => throw new InvalidOperationException("Not a lock change of the plugin."),
            };
        }, ct);

    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context,
        CancellationToken ct) =>
        _gate.ReadAsync(context.Connection, context.Domain, async held =>
        {
            // The EPP code is only read, so this goes through ReadAsync. A missing or empty
            // domain_auth_info yields NotSupported instead of an error.
            var reply = await _api.SendExpectingSuccessAsync(
                    held.Connection, OpenSrsCommands.Get(held.Name, OpenSrsGetType.DomainAuthInfo), ct);
            var code = reply.Attributes.Text("domain_auth_info");
            return code is { Length: > 0 }
                ? ValueResult<RegistrarEppCode, RegistrarRefusalReason>.Done(new RegistrarEppCode(code))
                : ValueResult<RegistrarEppCode, RegistrarRefusalReason>.NotSupported();
        }, ct);

    /// <summary>
    /// The check order matters: support first, then the current state, then CanModify. A domain
    /// already in the wanted state returns Unchanged even when modification would be blocked.
    /// </summary>
    private async Task<OpenSrsLockChange> ApplyLockAsync(OpenSrsHeldDomain held, bool locked,
        CancellationToken ct)
    {
        var status = await _api.SendAsync(held.Connection, OpenSrsCommands.Get(held.Name,
            OpenSrsGetType.Status), ct);
        // A status reply that OpenSrsLockState cannot read throws Undecided for Get with that
        // reply's code.
        var state = OpenSrsLockState.From(status)
                    ?? throw OpenSrsApiException.Undecided(OpenSrsAction.Get, status.ResponseCode);
        if (!state.Supported) return OpenSrsLockChange.Unsupported;
        if (state.Locked == locked) return OpenSrsLockChange.Unchanged;
        if (!state.CanModify) return OpenSrsLockChange.Blocked;

        // The lock command is sent only after all three checks have passed.
        await _api.SendExpectingSuccessAsync(
                held.Connection,
                OpenSrsCommands.SetLock(held.Name, locked),
                ct);
        return OpenSrsLockChange.Changed;
    }
}
