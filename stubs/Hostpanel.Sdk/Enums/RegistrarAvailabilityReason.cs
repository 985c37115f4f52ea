// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why a name cannot be registered.</summary>
public enum RegistrarAvailabilityReason
{
    Taken,
    NotRegistrable,
}
