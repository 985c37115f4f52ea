// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A domain as the panel knows it.</summary>
public sealed record RegistrarDomain(string Id, string Name);
