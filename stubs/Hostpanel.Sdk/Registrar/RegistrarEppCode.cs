// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A domain's transfer authorisation code.</summary>
public sealed record RegistrarEppCode(string Code);
