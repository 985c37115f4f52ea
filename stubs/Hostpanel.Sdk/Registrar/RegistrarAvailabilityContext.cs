// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>An availability check of a name.</summary>
public sealed record RegistrarAvailabilityContext(RegistrarConnection Connection, string DomainName);
