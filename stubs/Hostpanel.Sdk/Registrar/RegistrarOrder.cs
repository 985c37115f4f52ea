// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A registrar order's outcome: the name, its expiry where known, and whether it waits.</summary>
public sealed record RegistrarOrder(string DomainName, DateTimeOffset? ExpiresAt, bool Pending);
