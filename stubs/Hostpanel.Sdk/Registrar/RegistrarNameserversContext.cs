// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The name servers a domain is to be delegated to.</summary>
public sealed record RegistrarNameserversContext(
    RegistrarConnection Connection, RegistrarDomain Domain, IReadOnlyList<string> Nameservers);
