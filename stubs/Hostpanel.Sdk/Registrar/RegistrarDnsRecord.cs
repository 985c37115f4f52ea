// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A DNS record of a domain's zone.</summary>
public sealed record RegistrarDnsRecord(string? Id, RegistrarDnsRecordType Type, string Host, string Value, int Ttl, int? Priority);
