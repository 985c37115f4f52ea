using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Extensions;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Registrar orders: availability, register, transfer, renew and the two status checks. Each maps the supplier
/// reply to the result the registrar-completion step expects, storing no supplier state.
/// </summary>
internal sealed class OpenSrsOrders
{
    /// <summary>
    /// Registration only looks for pending "new" orders. The status check also counts "transfer"
    /// orders as incoming.
    /// </summary>
    private static readonly string[] RegistrationOrders = ["new"];
    private static readonly string[] IncomingOrders = ["new", "transfer"];

    private readonly IOpenSrsApi _api;
    private readonly OpenSrsDirectory _directory;

    public OpenSrsOrders(IOpenSrsApi api, OpenSrsDirectory directory)
    {
        _api = api;
        _directory = directory;
    }

    /// <summary>Availability is the supplier lookup of the name, the answer is read by the domain type.</summary>
    public async Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context, CancellationToken ct)
    {
        // A connection that cannot be built is refused as an unexpected state before any other
        // check.
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.DomainName);
        // A name that does not parse is answered as unavailable with no reason and no supplier
        // call, rather than refused.
        if (name is null)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(new RegistrarAvailability(false));

        var reply = await _api.SendAsync(connection, OpenSrsCommands.Lookup(name), ct);
        var outcome = OpenSrsReplyReader.Lookup(reply);

        switch (outcome)
        {
            case OpenSrsLookupOutcome.Available:
                return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(
                    new RegistrarAvailability(true));
            case OpenSrsLookupOutcome.Taken:
                return Unavailable(RegistrarAvailabilityReason.Taken);
            case OpenSrsLookupOutcome.Premium:
            case OpenSrsLookupOutcome.WaitingRegistration:
                return Unavailable(RegistrarAvailabilityReason.NotRegistrable);
            case OpenSrsLookupOutcome.NotServiced:
                return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.TldNotSupported);
            default:
                // Any lookup outcome not listed is undecided and is thrown instead of being mapped
                // to a guessed availability.
                throw OpenSrsApiException.Undecided(OpenSrsAction.Lookup, reply.ResponseCode);
        }
    }

    /// <summary>
    /// A name already held completes first with the expiry the supplier reports, and a pending registration order
    /// of the account is completed as pending. A name the supplier reports taken or premium is declined. When the
    /// name is free a new order goes in on the wanted nameservers and its outcome is the registration result.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context, CancellationToken ct)
    {
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.DomainName);
        if (name is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.Taken);

        // Terms of 1 to 10 years inclusive are accepted, so 0 and 11 are refused.
        if (context.Years is < OpenSrsLimits.MinYears or > OpenSrsLimits.MaxYears)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.PeriodOutOfBounds);

        var nameservers = OpenSrsNameservers.Wanted(context.Nameservers);
        if (nameservers is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.NameserverUnresolvable);

        if (AreExtendedAttributesAsked(context.ExtendedAttributes))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.PeriodOutOfBounds);

        // Contacts are checked before any supplier call, so nothing is looked up or ordered for
        // data that cannot be sent.
        if (!OpenSrsContactMapper.IsSendable(context.Contact, context.RoleContacts))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.IncompleteRegistrationData);

        // Held first, so an already-fulfilled registration stays complete rather than reading as taken or pending.
        var held = await _directory.FindAsync(connection, name, ct);
        if (held is not null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(ActiveOrder(name, held));

        // The lookup runs only for a name the account does not hold. A held name has already been
        // completed above.
        var availability = await _api.SendAsync(connection, OpenSrsCommands.Lookup(name), ct);
        var outcome = OpenSrsReplyReader.Lookup(availability);

        switch (outcome)
        {
            case OpenSrsLookupOutcome.Taken:
            case OpenSrsLookupOutcome.Premium:
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.Taken);
            case OpenSrsLookupOutcome.WaitingRegistration:
                // The supplier is waiting on a registration, which is either this account's
                // earlier attempt or someone else's.
                return await EarlierAttemptAsync(connection, name, ct);
            case OpenSrsLookupOutcome.NotServiced:
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.TldNotSupported);
            case OpenSrsLookupOutcome.Available:
                break;
            default:
                throw OpenSrsApiException.Undecided(OpenSrsAction.Lookup, availability.ResponseCode);
        }

        // Runs only after the lookup says Available. A pending "new" order for this name means an
        // earlier call already ordered it, so it is completed as pending instead of being ordered
        // twice.
        if (await HasPendingOrderAsync(connection, name, RegistrationOrders, ct))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(PendingOrder(name));

        var contacts = OpenSrsContactMapper.ToContactSet(context.Contact, context.RoleContacts);
        // Each order call makes a new profile username and password, so a rerun that reaches this
        // point sends different credentials.
        var command = OpenSrsCommands.Register(
            name,
            context.Years,
            context.WhoisPrivacy,
            context.AutoRenew,
            nameservers,
            contacts,
            OpenSrsProfileCredentials.NewUsername(),
            OpenSrsProfileCredentials.NewPassword());

        var reply = await _api.SendAsync(connection, command, ct);
        return await OrderOutcomeAsync(connection, name, reply, OpenSrsRefusalScope.Register, ct);
    }

    /// <summary>
    /// A name already held completes first, and a transfer the supplier already reports pending is completed as
    /// pending. The supplier is asked whether the name can move, then the order is raised with the authorisation
    /// code the registrar passed through, the contact block and a newly made profile username and password.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context, CancellationToken ct)
    {
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.DomainName);
        if (name is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.AuthorisationRequired);

        // The authorisation code must be representable in the XML request, so anything else is
        // refused before any call.
        if (!OpenSrsCharacters.IsCarriedByXml(context.EppCode))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.AuthorisationRequired);

        if (AreExtendedAttributesAsked(context.ExtendedAttributes))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.PeriodOutOfBounds);

        if (!OpenSrsContactMapper.IsSendable(context.Contact, context.RoleContacts))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.IncompleteRegistrationData);

        // As with registration, a name already on the account completes before the transfer check,
        // so a rerun after approval stays complete.
        var held = await _directory.FindAsync(connection, name, ct);
        if (held is not null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(ActiveOrder(name, held));

        var transfer = await CheckTransferAsync(connection, name, ct);
        // Unavailability is thrown before the pending and transferable flags are read, because
        // neither can be trusted when the supplier could not answer.
        if (transfer.SupplierUnavailable)
            throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, transfer.ResponseCode);

        // Pending is tested before transferability, so a transfer already in progress completes
        // instead of being refused as not transferable.
        if (transfer.IsPending)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(PendingOrder(name));

        // Anything other than a definite true does not reach the transfer order.
        switch (transfer.Transferable)
        {
            case false:
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.AuthorisationRequired);
            case null:
                // Transferable is true, false or null. Only true falls through to the order, and
                // null is undecided rather than a refusal.
                throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, transfer.ResponseCode);
        }

        var contacts = OpenSrsContactMapper.ToContactSet(context.Contact, context.RoleContacts);
        var command = OpenSrsCommands.Transfer(
            name,
            context.EppCode,
            context.WhoisPrivacy,
            contacts,
            OpenSrsProfileCredentials.NewUsername(),
            OpenSrsProfileCredentials.NewPassword());

        var reply = await _api.SendAsync(connection, command, ct);
        return await OrderOutcomeAsync(connection, name, reply, OpenSrsRefusalScope.Transfer, ct);
    }

    /// <summary>
    /// The name must already be on the account, and a term the supplier already holds is settled at the expiry
    /// it reports with no call made. The renewal is asked from the year of the current expiry (the held one when
    /// none is given), and the order is completed with the new expiry the supplier reports.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context, CancellationToken ct)
    {
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.Domain.Name);
        // The directory is only asked when the name parses. An unparseable name and one not held
        // both give not found.
        var held = name is not null ? await _directory.FindAsync(connection, name, ct) : null;
        if (name is null || held is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotFound();

        if (context.Years is < OpenSrsLimits.MinYears or > OpenSrsLimits.MaxYears)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.PeriodOutOfBounds);

        // Both the expiry and the auto-renew flag must be reported by the directory. If either is
        // missing, the call throws rather than renewing with a guessed value.
        var heldExpires = held.ExpiresAt ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.Get);
        var desiredAutoRenew = held.AutoRenew ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.Get);

        // A term the supplier already records is a completed charge, settled with no renew call at all.
        if (context.CurrentExpiresAt is { } charged && heldExpires >= charged.AddYears(context.Years))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(ActiveOrder(name, held));

        // The year is taken in UTC, so an expiry just after midnight on New Year's Day at a
        // positive offset is still in the previous year, and that earlier year is sent. The
        // caller's expiry takes precedence, and the held expiry is used only when none is given.
        var currentYear = (context.CurrentExpiresAt ?? heldExpires).ToUniversalTime().Year;
        var command = OpenSrsCommands.Renew(name, context.Years, desiredAutoRenew, currentYear);
        var reply = await _api.SendAsync(connection, command, ct);
        // The new expiry is read from the reply's registration expiration date attribute, not
        // fetched again from the directory.
        if (reply.IsOk)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
                new RegistrarOrder(
                    name.Value,
                    OpenSrsDates.Parse(reply.Attributes.Text("registration expiration date")),
                    false));

        // A renewal the supplier already recorded, as met on a rerun, is the completion rather than a refusal once
        // the held expiry covers the asked term.
        if (!reply.IsSuccess && reply.Is(OpenSrsResponseCode.AlreadyRenewed))
        {
            // The renewal is reported as already made, so the name must still be held. Its absence
            // is undecided rather than not found.
            var recheck = await _directory.FindAsync(connection, name, ct)
                               ?? throw OpenSrsApiException.Undecided(OpenSrsAction.Renew, reply.ResponseCode);

            // With no current expiry from the caller, any renewal the supplier already recorded
            // counts as done. With one, the rechecked expiry must reach it plus the asked years.
            // For example, a current expiry plus two years must be met or passed.
            if (context.CurrentExpiresAt is not { } settled
                || (recheck.ExpiresAt is { } expires && expires >= settled.AddYears(context.Years)))
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(
                    new RegistrarOrder(name.Value, recheck.ExpiresAt, false));

            throw OpenSrsApiException.Undecided(OpenSrsAction.Renew, reply.ResponseCode);
        }

        // A rejection with a known renew mapping is refused, and everything else is undecided.
        if (OpenSrsRefusals.For(OpenSrsRefusalScope.Renew, reply) is { } refused)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(refused);

        throw OpenSrsApiException.Undecided(OpenSrsAction.Renew, reply.ResponseCode);
    }

    /// <summary>
    /// A registered name is reported with its expiry, one the account is still waiting for is reported as pending,
    /// and neither is the not-found answer the registrar maps to domain-does-not-exist.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.Domain.Name);
        if (name is null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotFound();

        var held = await _directory.FindAsync(connection, name, ct);
        if (held is not null)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(ActiveOrder(name, held));

        // A status check looks in this order: held names, then pending "new" or "transfer" orders,
        // then the transfer state. Only when all three find nothing is the name reported as not
        // found; a supplier that could not answer the transfer check leaves it undecided.
        if (await HasPendingOrderAsync(connection, name, IncomingOrders, ct))
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(name));

        var transfer = await CheckTransferAsync(connection, name, ct);
        if (transfer.SupplierUnavailable)
            throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, transfer.ResponseCode);

        return transfer.IsPending
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(name))
            : ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotFound();
    }

    /// <summary>
    /// Only a transfer still waiting on the losing owner can be cancelled; one the registry holds or has settled is
    /// a refusal, and one the supplier never recorded is reported as not found.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        var connection = OpenSrsConnections.From(context.Connection);
        if (connection is null)
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.UnexpectedState);

        var name = OpenSrsDomainName.Parse(context.Domain.Name);
        if (name is null)
            return OperationResult<RegistrarRefusalReason>.NotFound();

        var transfer = await CheckTransferAsync(connection, name, ct);
        if (transfer.SupplierUnavailable)
            throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, transfer.ResponseCode);

        // Only PendingOwner leads to a cancel call. An already-cancelled transfer completes with
        // no call, so repeating the request is harmless.
        switch (transfer.Status)
        {
            case OpenSrsTransferStatus.PendingOwner:
                await _api.SendExpectingSuccessAsync(
                    connection,
                    OpenSrsCommands.CancelTransfer(name, connection.Username),
                    ct);
                return OperationResult<RegistrarRefusalReason>.Done();

            case OpenSrsTransferStatus.Cancelled:
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();

            case OpenSrsTransferStatus.Undefined:
                return OperationResult<RegistrarRefusalReason>.NotFound();

            case OpenSrsTransferStatus.PendingAdmin:
            case OpenSrsTransferStatus.PendingRegistry:
            case OpenSrsTransferStatus.Completed:
                return OperationResult<RegistrarRefusalReason>.Refused(
                    RegistrarRefusalReason.AuthorisationRequired);

            default:
                throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, transfer.ResponseCode);
        }
    }

    /// <summary>
    /// Any extended attribute is asked of a registrar that supports none.
    /// </summary>
    private static bool AreExtendedAttributesAsked(IReadOnlyDictionary<string, string> extendedAttributes)
        => extendedAttributes.Count > 0;

    /// <summary>
    /// Unavailable answers are still completed results, carrying a reason.
    /// </summary>
    private static ValueResult<RegistrarAvailability, RegistrarRefusalReason> Unavailable(
        RegistrarAvailabilityReason reason)
        => ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(
            new RegistrarAvailability(false) { Reason = reason });

    /// <summary>
    /// The expiry is passed on as the directory holds it, including null, and the order is marked
    /// not pending.
    /// </summary>
    private static RegistrarOrder ActiveOrder(OpenSrsDomainName name, OpenSrsDomainInfo held)
        => new(name.Value, held.ExpiresAt, false);

    /// <summary>
    /// A pending order carries no expiry.
    /// </summary>
    private static RegistrarOrder PendingOrder(OpenSrsDomainName name) => new(name.Value, null, true);

    /// <summary>
    /// A pending registration order of the requesting account is an earlier attempt, so asking again returns it
    /// rather than ordering a second time; without one the name is taken.
    /// </summary>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> EarlierAttemptAsync(
        OpenSrsConnection connection, OpenSrsDomainName name, CancellationToken ct)
    {
        // Without a pending "new" order of this account, the waiting registration belongs to
        // someone else, so the name reads as taken.
        return await HasPendingOrderAsync(connection, name, RegistrationOrders, ct)
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(PendingOrder(name))
            : ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Taken);
    }

    private async Task<OpenSrsTransferState> CheckTransferAsync(
        OpenSrsConnection connection, OpenSrsDomainName name, CancellationToken ct)
    {
        var reply = await _api.SendAsync(connection, OpenSrsCommands.CheckTransfer(name), ct);
        // A transfer reply that cannot be read into a state is undecided, so callers never see a
        // null state.
        return OpenSrsTransferState.From(reply) ?? throw OpenSrsApiException.Undecided(OpenSrsAction.CheckTransfer, reply.ResponseCode);
    }

    private async Task<bool> HasPendingOrderAsync(
        OpenSrsConnection connection, OpenSrsDomainName name, IReadOnlyCollection<string> types,
        CancellationToken ct)
    {
        var reply = await _api.SendAsync(connection, OpenSrsCommands.OrdersByDomain(name), ct);
        var pending = OpenSrsReplyReader.HasPendingOrder(reply, name, types);
        // Null means the order list could not be read. That is thrown rather than treated as "no
        // pending order", which could lead to a second order.
        if (pending is null)
            throw OpenSrsApiException.Undecided(OpenSrsAction.GetOrdersByDomain, reply.ResponseCode);

        return pending.Value;
    }

    /// <summary>
    /// A completed order is settled with the expiry the supplier holds for the name; a completed transfer the
    /// directory does not hold yet and a pending order are reported as pending. A queued order is retried later,
    /// a rejected one is refused where the refusal is known, and everything else is undecided.
    /// </summary>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> OrderOutcomeAsync(
        OpenSrsConnection connection, OpenSrsDomainName name, OpenSrsReply reply,
        OpenSrsRefusalScope scope, CancellationToken ct)
    {
        switch (OpenSrsReplyReader.Registration(reply))
        {
            case OpenSrsRegistrationOutcome.Completed:
            {
                var held = await _directory.FindAsync(connection, name, ct);
                // A completed order is settled with the expiry the directory holds, not one read
                // from the order reply.
                if (held is not null)
                    return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(ActiveOrder(name, held));

                // A transfer is not on the account until it is approved; a completed registration the directory
                // then cannot find is undecided.
                if (scope != OpenSrsRefusalScope.Transfer)
                    throw OpenSrsApiException.Undecided(OpenSrsAction.SwRegister, reply.ResponseCode);

                // A completed transfer that the directory cannot see yet is reported as pending,
                // not as an error.
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(name));
            }
            case OpenSrsRegistrationOutcome.Pending:
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(name));
            case OpenSrsRegistrationOutcome.Queued:
                // A queued order has no outcome yet, so it is thrown as queued rather than
                // completed or refused.
                throw OpenSrsApiException.Queued();
            case OpenSrsRegistrationOutcome.Rejected:
                // Rejections with no known mapping for the scope are undecided rather than
                // refused.
                return OpenSrsRefusals.For(scope, reply) is { } refused
                    ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(refused)
                    : throw OpenSrsApiException.Undecided(OpenSrsAction.SwRegister, reply.ResponseCode);
            default:
                throw OpenSrsApiException.Undecided(OpenSrsAction.SwRegister, reply.ResponseCode);
        }
    }
}
