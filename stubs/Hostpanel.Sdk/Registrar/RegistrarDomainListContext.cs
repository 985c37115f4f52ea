// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A page of the account's domains; no cursor is the first page.</summary>
public sealed record RegistrarDomainListContext(RegistrarConnection Connection, string? Cursor);
