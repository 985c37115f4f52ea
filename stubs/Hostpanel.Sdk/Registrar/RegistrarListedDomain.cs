// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A domain of the account's listing, with its expiry.</summary>
public sealed record RegistrarListedDomain(RegistrarDomain Domain, DateTimeOffset ExpiresAt);
