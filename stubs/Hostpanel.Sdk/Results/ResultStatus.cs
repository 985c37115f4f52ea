// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>How a plugin operation ended.</summary>
public enum ResultStatus
{
    Done,
    AlreadyDone,
    NotFound,
    NotSupported,
    Refused,
}
