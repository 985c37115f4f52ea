// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>Whether a name can be registered, and why not.</summary>
public sealed record RegistrarAvailability(bool Available)
{
    public RegistrarAvailabilityReason? Reason { get; init; }
}
