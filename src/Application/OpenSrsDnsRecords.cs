using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;
using static Renrelia.Hostpanel.Plugins.OpenSrs.Application.Extensions.OpenSrsApiExtensions;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Reads and writes the DNS zone of a domain we hold. The domain is resolved first, through
/// <see cref="OpenSrsDomainGate"/>. The zone we publish is always the whole desired record set, which is what
/// <c>set_dns_zone</c> takes.
/// </summary>
internal sealed class OpenSrsDnsRecords
{
    private readonly IOpenSrsApi _api;
    private readonly OpenSrsDomainGate _gate;

    public OpenSrsDnsRecords(IOpenSrsApi api, OpenSrsDomainGate gate)
    {
        _api = api;
        _gate = gate;
    }

    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        return _gate.ReadAsync(
            context.Connection,
            context.Domain,
            async (held) => ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>
                .Done((await ReadZoneAsync(held, ct)).Records),
            ct);
    }

    /// <summary>
    /// A refusal here returns before the domain is resolved or the zone read, so it costs no API
    /// call.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> AddAsync(RegistrarDnsRecordContext context, CancellationToken ct)
    {
        var refused = CheckWritable(context.Record);

        if (refused is not null)
        {
            return Task.FromResult(refused);
        }

        // Adding a record the zone already matches returns null, which reports AlreadyDone and
        // publishes nothing, so no duplicate is written.
        return ChangeZoneAsync(
            context.Connection,
            context.Domain,
            records => records.Any(existing => OpenSrsDnsZone.Matches(existing, context.Record))
                ? null
                : [.. records, context.Record],
            ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> UpdateAsync(
        RegistrarDnsRecordUpdateContext context,
        CancellationToken ct)
    {
        var refused = CheckWritable(context.Updated);

        if (refused is not null)
        {
            return Task.FromResult(refused);
        }

        // When ReplaceRecord returns null, the result depends on whether the updated record is
        // already in the zone: AlreadyDone if it is, NotFound if the current record is missing and
        // the updated one is absent too.
        return ChangeZoneAsync(
            context.Connection,
            context.Domain,
            records => ReplaceRecord(records, context.Current, context.Updated),
            ct,
            missingIsNotFound: records => !records.Any(existing => OpenSrsDnsZone.Matches(existing, context.Updated)));
    }

    public Task<OperationResult<RegistrarRefusalReason>> DeleteAsync(
        RegistrarDnsRecordRemovalContext context,
        CancellationToken ct)
    {
        // Only the type is checked before resolving, so an unsupported type is refused without any
        // API call.
        if (!OpenSrsDnsZone.IsSupported(context.Record.Type))
        {
            return Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());
        }

        // Every record that matches is removed, not just the first. No predicate is passed for
        // missing records, so deleting an absent record reports AlreadyDone rather than NotFound.
        return ChangeZoneAsync(
            context.Connection,
            context.Domain,
            records => records.Any(existing => OpenSrsDnsZone.Matches(existing, context.Record))
                ? [.. records.Where(existing => !OpenSrsDnsZone.Matches(existing, context.Record))]
                : null,
            ct);
    }

    /// <summary>
    /// NotSupported for a record type the zone cannot hold, <see cref="RegistrarRefusalReason.ProtectedRecord"/> for a
    /// record that may not be written, otherwise null.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason>? CheckWritable(RegistrarDnsRecord record)
    {
        if (!OpenSrsDnsZone.IsSupported(record.Type))
        {
            return OperationResult<RegistrarRefusalReason>.NotSupported();
        }

        if (!OpenSrsDnsZone.IsWritable(record))
        {
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.ProtectedRecord);
        }

        return null;
    }

    /// <summary>
    /// The zone with <paramref name="current"/> swapped for <paramref name="updated"/>, or without
    /// <paramref name="current"/> where <paramref name="updated"/> already is there; null if
    /// <paramref name="current"/> is not there or is the updated record itself.
    /// </summary>
    private static List<RegistrarDnsRecord>? ReplaceRecord(
        IReadOnlyList<RegistrarDnsRecord> records,
        RegistrarDnsRecord current,
        RegistrarDnsRecord updated)
    {
        // Both cases return null; the caller tells them apart by whether the updated record is
        // present.
        if (OpenSrsDnsZone.Matches(current, updated)
            || !records.Any(existing => OpenSrsDnsZone.Matches(existing, current)))
        {
            return null;
        }

        if (records.Any(existing => OpenSrsDnsZone.Matches(existing, updated)))
        {
            return [.. records.Where(existing => !OpenSrsDnsZone.Matches(existing, current))];
        }

        return [.. records.Select(existing =>
            OpenSrsDnsZone.Matches(existing, current) ? updated : existing)];
    }

    private async Task<OpenSrsDnsZone> ReadZoneAsync(OpenSrsHeldDomain held, CancellationToken ct)
    {
        var reply = await _api.SendExpectingSuccessAsync(held.Connection, OpenSrsCommands.GetDnsZone(held.Name), ct);

        // An unreadable reply throws rather than being read as an empty zone. Since the whole set
        // is published, a change built on an empty read would drop every record actually held.
        return OpenSrsDnsZone.From(reply)
               ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.GetDnsZone);
    }

    /// <summary>
    /// Resolves the domain we hold, reads its zone, hands the records to <paramref name="change"/> and publishes what it
    /// returns. A null from <paramref name="change"/> means there is nothing to write: NotFound where
    /// <paramref name="missingIsNotFound"/> says so for the zone as read, AlreadyDone otherwise. A zone that is not served
    /// by OpenSRS is refused.
    /// </summary>
    private Task<OperationResult<RegistrarRefusalReason>> ChangeZoneAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        Func<IReadOnlyList<RegistrarDnsRecord>, List<RegistrarDnsRecord>?> change,
        CancellationToken ct,
        Func<IReadOnlyList<RegistrarDnsRecord>, bool>? missingIsNotFound = null)
    {
        return _gate.ChangeAsync(
            connection,
            domain,
            async (held) =>
            {
                var zone = await ReadZoneAsync(held, ct);
                // The change runs before the served check, so a no-op reports AlreadyDone or
                // NotFound even for a zone served elsewhere.
                var desired = change(zone.Records);

                if (desired is null)
                {
                    // The == true makes a missing predicate, as with add and delete, fall through
                    // to AlreadyDone.
                    return missingIsNotFound?.Invoke(zone.Records) == true
                        ? OperationResult<RegistrarRefusalReason>.NotFound()
                        : OperationResult<RegistrarRefusalReason>.AlreadyDone();
                }

                // This is checked only once there is something to write.
                if (!zone.ServedByOpenSrs)
                {
                    return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.Unsupported);
                }

                // If the desired set cannot be encoded, this throws and nothing is sent.
                var data = OpenSrsDnsZone.ToAttribute(desired)
                    ?? throw OpenSrsApiException.Incomplete(OpenSrsAction.SetDnsZone);

                await _api.SendExpectingSuccessAsync(
                    held.Connection,
                    OpenSrsCommands.SetDnsZone(held.Name, data),
                    ct);

                return OperationResult<RegistrarRefusalReason>.Done();
            },
            ct);
    }
}
