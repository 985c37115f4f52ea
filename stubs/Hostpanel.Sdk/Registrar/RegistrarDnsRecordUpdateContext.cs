// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A DNS record to change.</summary>
public sealed record RegistrarDnsRecordUpdateContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Current, RegistrarDnsRecord Updated);
