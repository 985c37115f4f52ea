// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>An operation on one domain.</summary>
public sealed record RegistrarDomainContext(RegistrarConnection Connection, RegistrarDomain Domain);
