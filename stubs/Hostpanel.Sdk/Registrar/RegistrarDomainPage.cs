// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A page of the account's domains; a next cursor where more remain.</summary>
public sealed record RegistrarDomainPage(IReadOnlyList<RegistrarListedDomain> Domains, string? NextCursor);
