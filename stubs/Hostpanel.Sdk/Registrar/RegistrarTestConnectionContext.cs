// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A connection test.</summary>
public sealed record RegistrarTestConnectionContext(RegistrarConnection Connection);
