using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// The refusal a registry code means in the scope of an operation, or null where the plugin does not
/// classify it; the callers then leave the outcome undecided.
/// </summary>
internal static class OpenSrsRefusals
{
    public static RegistrarRefusalReason? For(OpenSrsRefusalScope scope, OpenSrsReply reply) =>
        For(scope, reply.ResponseCode);

    public static RegistrarRefusalReason? For(OpenSrsRefusalScope scope, int responseCode)
    {
        bool ordering = scope is OpenSrsRefusalScope.Register or OpenSrsRefusalScope.Transfer or OpenSrsRefusalScope.Renew;

        return (OpenSrsResponseCode)responseCode switch
        {
            // The contact codes mean the same in every scope.
            OpenSrsResponseCode.ContactRejected or OpenSrsResponseCode.ContactFormatInvalid
                or OpenSrsResponseCode.ContactCreationFailed => RegistrarRefusalReason.ContactRejected,
            OpenSrsResponseCode.TldNotServiced when ordering => RegistrarRefusalReason.TldNotSupported,
            OpenSrsResponseCode.InsufficientFunds when ordering => RegistrarRefusalReason.InsufficientFunds,
            OpenSrsResponseCode.DomainAlreadyRegistered when scope == OpenSrsRefusalScope.Register => RegistrarRefusalReason.Taken,
            OpenSrsResponseCode.DomainNotTransferable when scope == OpenSrsRefusalScope.Transfer =>
                RegistrarRefusalReason.AuthorisationRequired,
            OpenSrsResponseCode.TransferBlocked when scope == OpenSrsRefusalScope.Transfer =>
                RegistrarRefusalReason.RegistryLockEnabled,
            _ => null,
        };
    }
}
