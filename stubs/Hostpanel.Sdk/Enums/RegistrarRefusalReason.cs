// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why a registrar refused an operation.</summary>
public enum RegistrarRefusalReason
{
    AuthorisationRequired,
    ContactRejected,
    Denied,
    IncompleteRegistrationData,
    InsufficientFunds,
    NameserverUnresolvable,
    NotSupported,
    PendingTransferInProgress,
    PeriodOutOfBounds,
    ProtectedRecord,
    RegistryLockEnabled,
    Taken,
    TldNotSupported,
    UnexpectedState,
    Unsupported,
}
