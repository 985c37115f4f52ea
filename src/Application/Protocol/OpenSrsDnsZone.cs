using System;
using System.Globalization;
using System.Linq;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
///     The parts of the zone an OpenSRS DNS reply carries that the provider reads: the records of the
///     supported types and whether the registry serves the zone. Records read from a reply carry no time
///     to live of their own.
/// </summary>
internal sealed class OpenSrsDnsZone
{
    /// <summary>The host the zone's own name is written as.</summary>
    public const string ApexHost = "@";

    /// <summary>The time to live a record read from the registry carries, the reply giving none.</summary>
    public const int UnknownTtl = 0;

    /// <summary>
    ///     The largest value the zone's small numbers — a priority, a weight and a port — may carry, that
    ///     being a sixteen-bit number.
    /// </summary>
    private const int MaxNumber = ushort.MaxValue;

    /// <summary>A service value holds a weight, a port and a target, in that order.</summary>
    private const int ServiceValueParts = 3;

    /// <summary>The types the registrar port carries, in the order a zone is read and written.</summary>
    private static readonly RegistrarDnsRecordType[] SupportedTypes =
    [
        RegistrarDnsRecordType.A,
        RegistrarDnsRecordType.Aaaa,
        RegistrarDnsRecordType.Cname,
        RegistrarDnsRecordType.Mx,
        RegistrarDnsRecordType.Srv,
        RegistrarDnsRecordType.Txt
    ];

    private OpenSrsDnsZone(IReadOnlyList<RegistrarDnsRecord> records,
        bool servedByOpenSrs)
    {
        Records = records;
        ServedByOpenSrs = servedByOpenSrs;
    }

    /// <summary>The records of the port's supported kinds, grouped by type.</summary>
    public IReadOnlyList<RegistrarDnsRecord> Records { get; }

    /// <summary>Whether the registry serves the zone itself (nameservers_ok).</summary>
    public bool ServedByOpenSrs { get; }

    /// <summary>The zone a GET_DNS_ZONE reply carries, or null when that is not the reply's shape.</summary>
    public static OpenSrsDnsZone? From(OpenSrsReply reply)
    {
        // A reply that is not ok carries no zone, so nothing past this point reads its attributes.
        if (!reply.IsOk) return null;
        // Only "1" or "0" is read. Missing or other text makes the whole reply not a zone, rather
        // than a zone the registry does not serve.
        var servedByOpenSrs = OpenSrsFlags.Read(reply.Attributes.Text("nameservers_ok"));
        if (servedByOpenSrs is null) return null;
        // Unreadable records reject the whole reply, so a zone is never built from part of its
        // records.
        var records = ReadRecords(reply.Attributes.Get("records"));
        return records is null ? null : new OpenSrsDnsZone(records, servedByOpenSrs.Value);
    }

    /// <summary>Whether a type is one the registrar port carries.</summary>
    public static bool IsSupported(RegistrarDnsRecordType type) => SupportedTypes.Contains(type);

    /// <summary>Whether the protocol can carry a record: whether it has an item for it.</summary>
    public static bool IsWritable(RegistrarDnsRecord record) => ToItem(record) is not null;

    /// <summary>
    ///     Whether two records of a zone say the same thing: type, host and value match, and — for the kinds
    ///     that have one — the priority too. The time to live does not tell two records apart.
    /// </summary>
    public static bool Matches(RegistrarDnsRecord left, RegistrarDnsRecord right) =>
        left.Type == right.Type &&
        string.Equals(NormalizeHost(left.Host), NormalizeHost(right.Host), StringComparison.Ordinal) &&
        string.Equals(NormalizeValue(left), NormalizeValue(right), StringComparison.Ordinal) &&
        (!HasPriority(left.Type) || left.Priority == right.Priority);

    /// <summary>
    ///     The records as a zone attribute, one list per supported type that has records. Null when a record
    ///     sits outside what the protocol carries.
    /// </summary>
    public static OpenSrsAssoc? ToAttribute(IReadOnlyList<RegistrarDnsRecord> records)
    {
        // Every record is converted before any list is built. One record the protocol cannot carry
        // makes the result null, so a write never sends part of a zone.
        var items = new List<(string Type, OpenSrsAssoc Item)>();
        foreach (var record in records)
        {
            if (ToItem(record) is not { } item) return null;
            items.Add(item);
        }

        var zone = OpenSrsAssoc.Empty;
        // Lists follow the order of SupportedTypes, each name keyed once.
        foreach (var type in SupportedTypes.Select(TypeName).Distinct())
        {
            var ofType = items.Where(item => item.Type == type).Select(item => item.Item).ToList();
            // A type with no records is left out rather than written as an empty list. No records
            // at all gives the empty attribute.
            if (ofType.Count > 0) zone = zone.With(type, new OpenSrsList(ofType));
        }

        return zone;
    }

    /// <inheritdoc />
    public override string ToString() => nameof(OpenSrsDnsZone);

    /// <summary>The name the protocol writes a type under — also the name it keys an item by.</summary>
    private static string TypeName(RegistrarDnsRecordType type) => type switch
    {
        RegistrarDnsRecordType.A => "A",
        RegistrarDnsRecordType.Aaaa => "AAAA",
        RegistrarDnsRecordType.Cname => "CNAME",
        RegistrarDnsRecordType.Mx => "MX",
        RegistrarDnsRecordType.Srv => "SRV",
        RegistrarDnsRecordType.Txt => "TXT",
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Not a record type of the plugin.")
    };

    private static bool HasPriority(RegistrarDnsRecordType type) =>
        type is RegistrarDnsRecordType.Mx or RegistrarDnsRecordType.Srv;

    /// <summary>The host trimmed and in lower case, an empty one spelt as the apex.</summary>
    private static string NormalizeHost(string host)
    {
        // " WWW " becomes "www", and "" and "@" both become "@", so the two spellings of the apex
        // compare equal.
        var trimmed = host.Trim().ToLowerInvariant();
        return trimmed.Length == 0 ? ApexHost : trimmed;
    }

    /// <summary>
    ///     The record's value trimmed, with no root dot and in lower case — except a text record's, whose
    ///     case and dots are its own to keep.
    /// </summary>
    private static string NormalizeValue(RegistrarDnsRecord record)
    {
        var trimmed = record.Value.Trim();
        // For example "Mail.Example.com." becomes "mail.example.com", while a TXT value keeps its
        // dots and case after trimming.
        return record.Type is RegistrarDnsRecordType.Txt ? trimmed : trimmed.TrimEnd('.').ToLowerInvariant();
    }

    /// <summary>
    ///     The records of each kind the zone carries, or null when the zone carries what the port cannot
    ///     say.
    /// </summary>
    private static List<RegistrarDnsRecord>? ReadRecords(OpenSrsValue? value)
    {
        switch (value)
        {
            // Only an empty list stands for an empty zone. A list with items is not the zone's
            // shape and falls through to null.
            case OpenSrsList { Items.Count: 0 }:
                // An empty list is a zone with no records.
                return [];
            case OpenSrsAssoc zone:
            {
                var into = new List<RegistrarDnsRecord>();
                foreach (var type in SupportedTypes)
                {
                    // A type the reply does not name has no records in the zone.
                    if (zone.Get(TypeName(type)) is not { } items) continue;
                    // One unreadable item of any type rejects the whole zone.
                    if (!ReadOfType(type, items, into)) return null;
                }

                // A key outside the supported types rejects the zone instead of reading it without
                // those records.
                var known = SupportedTypes.Select(TypeName).ToHashSet(StringComparer.Ordinal);
                return zone.Items.All(pair => known.Contains(pair.Key)) ? into : null;
            }
        }

        return null;
    }

    /// <summary>The records one kind's items carry into <paramref name="into" />, or false at the first item that is not one.</summary>
    private static bool ReadOfType(
        RegistrarDnsRecordType type, OpenSrsValue value, List<RegistrarDnsRecord> into)
    {
        // A type's records must come as a list. Any other value rejects the zone.
        if (value is not OpenSrsList items) return false;
        foreach (var item in items.Items)
        {
            if (item is not OpenSrsAssoc entry || ReadRecord(type, entry) is not { } record) return false;
            into.Add(record);
        }

        return true;
    }

    /// <summary>The record an entry of one kind says, or null when its values are missing or out of range.</summary>
    private static RegistrarDnsRecord? ReadRecord(RegistrarDnsRecordType type, OpenSrsAssoc entry)
    {
        // A missing subdomain is the apex. Record spells the empty host as "@".
        var host = entry.Text("subdomain") ?? string.Empty;
        return type switch
        {
            RegistrarDnsRecordType.A => Record(type, host, entry.Text("ip_address"), null),
            RegistrarDnsRecordType.Aaaa => Record(type, host, entry.Text("ipv6_address"), null),
            RegistrarDnsRecordType.Cname => Record(type, host, entry.Text("hostname"), null),
            RegistrarDnsRecordType.Txt => Record(type, host, entry.Text("text"), null),
            RegistrarDnsRecordType.Mx => ReadPriority(entry) is { } mxPriority
                ? Record(type, host, entry.Text("hostname"), mxPriority)
                : null,
            RegistrarDnsRecordType.Srv => ReadService(host, entry),
            _ => null
        };
    }

    /// <summary>The service record an entry says, its value the weight, the port and the target.</summary>
    private static RegistrarDnsRecord? ReadService(string host, OpenSrsAssoc entry)
    {
        // An SRV entry needs a priority, a weight, a port and a non-empty target. For example
        // weight 10, port 5060 and target "sip.example.com" give the value "10 5060
        // sip.example.com".
        if (ReadPriority(entry) is not { } priority ||
            ReadNumber(entry.Text("weight")) is not { } weight ||
            ReadNumber(entry.Text("port")) is not { } port ||
            entry.Text("hostname") is not { Length: > 0 } target) return null;
        return Record(type: RegistrarDnsRecordType.Srv, host,
            value: string.Join(' ', weight.ToString(CultureInfo.InvariantCulture),
                port.ToString(CultureInfo.InvariantCulture), target),
            priority: priority);
    }

    /// <summary>The record when its value is there, with an unknown time to live.</summary>
    private static RegistrarDnsRecord? Record(
        RegistrarDnsRecordType type, string host, string? value, int? priority) =>
        value is null
            ? null
            : new RegistrarDnsRecord(null, type, host.Length == 0 ? ApexHost : host, value, UnknownTtl, priority);

    /// <summary>An entry's priority, or null when it has none that is a number.</summary>
    private static int? ReadPriority(OpenSrsAssoc entry) => ReadNumber(entry.Text("priority"));

    /// <summary>A plain number no larger than the protocol carries, or null when the text is none.</summary>
    private static int? ReadNumber(string? text) =>
        int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture,
            out var number) && number <= MaxNumber
            ? number
            : null;

    /// <summary>The priority a record carries, present where the kind has one, absent or zero where it is none.</summary>
    private static bool HasValidPriorityPresence(RegistrarDnsRecord record) =>
        HasPriority(record.Type) ? record.Priority is not null : record.Priority is null or 0;

    /// <summary>The protocol's record item for a record, or null when its own values are not the protocol's.</summary>
    private static (string Type, OpenSrsAssoc Item)? ToItem(RegistrarDnsRecord record)
    {
        // The apex is written as an empty subdomain.
        var value = record.Value.Trim();
        // The host is normalized as Matches does, so a written host compares equal to the same
        // host read back.
        var host = NormalizeHost(record.Host);
        var subdomain = host == ApexHost ? string.Empty : host;
        // Priorities are carried only by MX and SRV, and only within range.
        if (!IsSupported(record.Type) || value.Length == 0 ||
            !OpenSrsCharacters.IsCarriedByXml(record.Host) ||
            !OpenSrsCharacters.IsCarriedByXml(record.Value) ||
            !HasValidPriorityPresence(record) ||
            record.Priority > MaxNumber || record.Priority < 0) return null;
        var item = OpenSrsAssoc.Empty.With("subdomain", subdomain);
        // IsSupported leaves only SRV for the default arm. HasValidPriorityPresence has ensured MX
        // and SRV carry a priority, so the null-forgiving reads hold.
        OpenSrsAssoc? shaped = record.Type switch
        {
            RegistrarDnsRecordType.A => item.With("ip_address", value),
            RegistrarDnsRecordType.Aaaa => item.With("ipv6_address", value),
            RegistrarDnsRecordType.Cname => item.With("hostname", value),
            RegistrarDnsRecordType.Txt => item.With("text", value),
            RegistrarDnsRecordType.Mx => item.With("hostname", value).With("priority", Number(record.Priority!.Value)),
            _ => ServiceItem(item, value, record.Priority!.Value)
        };
        // A service value that does not split into its parts makes the whole record uncarried.
        return shaped is null ? null : (TypeName(record.Type), shaped);
    }

    /// <summary>A weight, a port and a target split on the spaces of the value.</summary>
    private static OpenSrsAssoc? ServiceItem(OpenSrsAssoc item, string value, int priority)
    {
        // Runs of spaces count as one, so "10  5060 sip" splits into three parts. A target holding
        // a space gives four parts and is rejected.
        var parts = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Weight and port take the same digits-only, sixteen-bit rule as values read from a reply.
        return parts.Length == ServiceValueParts &&
               ReadNumber(parts[0]) is { } weight && ReadNumber(parts[1]) is { } port
            ? item.With("priority", Number(priority)).With("weight", Number(weight)).With("port", Number(port))
                .With("hostname", parts[2])
            : null;
    }

    /// <summary>A plain number in the shape the protocol writes one.</summary>
    private static OpenSrsScalar Number(int number) =>
        new(number.ToString(CultureInfo.InvariantCulture));
}
