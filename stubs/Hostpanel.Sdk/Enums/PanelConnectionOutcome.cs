// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>How a connection test ended.</summary>
public enum PanelConnectionOutcome
{
    Connected,
    InvalidConfiguration,
    Rejected,
    AuthenticationFailed,
}
