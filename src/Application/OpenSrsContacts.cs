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
/// Reads and writes contact information on OpenSRS. A change that OpenSRS already holds is
/// reported as already done rather than sent again.
/// </summary>
internal sealed class OpenSrsContacts(IOpenSrsApi api, OpenSrsDomainGate gate)
{
    private readonly IOpenSrsApi _api = api;
    private readonly OpenSrsDomainGate _gate = gate;

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        // The registrant profile is the contact that is read back.
        return _gate.ReadAsync(context.Connection, context.Domain, held =>
        {
            OpenSrsAssoc? owner = held.Info.Owner;
            // With no registrant profile on record, the contact is reported as not found. An
            // unreadable profile throws rather than returning a partial contact.
            if (owner is null) return Task.FromResult(ValueResult<RegistrarContact, RegistrarRefusalReason>.NotFound());

            RegistrarContact contact = OpenSrsContactMapper.ToContact(owner) ??
                                       throw OpenSrsApiException.Incomplete(OpenSrsAction.Get);
            return Task.FromResult(ValueResult<RegistrarContact, RegistrarRefusalReason>.Done(contact));
        }, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context, CancellationToken ct)
    {
        return _gate.ChangeAsync(context.Connection, context.Domain, async held =>
        {
            // This check runs before the held comparison. A contact that cannot be carried is
            // refused even when OpenSRS already matches it.
            if (!OpenSrsContactMapper.IsSendable(context.Contact, context.RoleContacts))
                return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.ContactRejected);

            // The contact is checked across all four roles, the registrant being the fallback
            // for an admin or billing role left blank.
            RegistrarContact registrant = OpenSrsContactMapper.Normalize(context.Contact);
            // The trimmed values are what get compared and also what get sent.
            RegistrarRoleContacts roles = OpenSrsContactMapper.Normalize(context.RoleContacts);
            // All four roles must match for the change to count as done. A technical role that was
            // not given matches whatever OpenSRS has.
            if (OpenSrsContactMapper.IsHeld(registrant, held.Info.Owner)
                && OpenSrsContactMapper.IsHeld(roles.AdminOr(registrant), held.Info.Admin)
                && OpenSrsContactMapper.IsHeld(roles.BillingOr(registrant), held.Info.Billing)
                && OpenSrsContactMapper.IsHeld(roles.Technical, held.Info.Tech))
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();

            OpenSrsReply reply = await _api
                .SendAsync(held.Connection, OpenSrsCommands.SetContact(held.Name, OpenSrsContactMapper.ToContactSet(registrant, roles)), ct);
            return Judge(held, reply);
        }, ct);
    }

    private static OperationResult<RegistrarRefusalReason> Judge(OpenSrsHeldDomain held, OpenSrsReply reply)
    {
        // The outcome for the name is stated in the details block; a name that does not come
        // back successful has been refused.
        if (!reply.IsOk)
            return Refusal(OpenSrsRefusals.For(OpenSrsRefusalScope.Contact, reply), reply.ResponseCode);

        // The details block is keyed by the domain name. NumberStyles.None accepts digits only, so
        // a code such as " 200" counts as unreadable and throws.
        OpenSrsAssoc? stated = reply.Attributes.Assoc("details")?.Assoc(held.Name.Value);
        if (stated is null || !int.TryParse(stated.Text("response_code"), NumberStyles.None, CultureInfo.InvariantCulture, out int code))
            throw OpenSrsApiException.Incomplete(OpenSrsAction.Modify);
        // Only 200 counts as done. Any other per-name code is a refusal.
        return code == (int)OpenSrsResponseCode.Success
            ? OperationResult<RegistrarRefusalReason>.Done()
            : Refusal(OpenSrsRefusals.For(OpenSrsRefusalScope.Contact, code), code);
    }

    /// <summary>
    /// An unreadable refusal is the one answer this plugin will not guess past: the contact may
    /// already have been agreed by the registry, and reporting it rejected would have the
    /// registrar retry a change that stood.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason> Refusal(RegistrarRefusalReason? reason, int responseCode)
    {
        // Throwing leaves the outcome open instead of reporting a refusal that may be false.
        return OperationResult<RegistrarRefusalReason>.Refused(
            reason ?? throw OpenSrsApiException.Undecided(OpenSrsAction.Modify, responseCode));
    }
}
