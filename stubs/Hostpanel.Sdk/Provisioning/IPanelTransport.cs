// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The host's own network access, handed to a plugin.</summary>
public interface IPanelTransport
{
    HttpClient CreateClient();
}
