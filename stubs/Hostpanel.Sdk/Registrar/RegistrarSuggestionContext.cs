// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A search for available names.</summary>
public sealed record RegistrarSuggestionContext(
    RegistrarConnection Connection, string Query, IReadOnlyList<string> Tlds);
