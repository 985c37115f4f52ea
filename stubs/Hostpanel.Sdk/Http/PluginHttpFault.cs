// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>What went wrong with a plugin's HTTP exchange.</summary>
public enum PluginHttpFault
{
    MalformedResponse,
    Redirected,
    Timeout,
    Transport,
}
