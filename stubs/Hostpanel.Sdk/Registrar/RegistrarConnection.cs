// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The reseller account a panel holds for a registrar.</summary>
public sealed record RegistrarConnection(string? AccountName, string? ApiKey, string? ApiUrl, bool TestMode);
