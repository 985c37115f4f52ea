using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// What the registry reports on the transfer it has open for a domain:
/// where that transfer stands, and whether it could be one at all.
/// </summary>
internal sealed class OpenSrsTransferState
{
    private OpenSrsTransferState(
        bool supplierUnavailable,
        bool? transferable,
        OpenSrsTransferStatus status,
        int responseCode)
    {
        SupplierUnavailable = supplierUnavailable;
        Transferable = transferable;
        Status = status;
        ResponseCode = responseCode;
    }

    /// <summary>
    /// Whether the registry reports no service for the transfer.
    /// </summary>
    public bool SupplierUnavailable { get; }

    /// <summary>
    /// Null when the 'transferrable' flag is absent or cannot be read. The key is matched as the
    /// registry spells it.
    /// </summary>
    public bool? Transferable { get; }

    /// <summary>
    /// Undefined, Completed and Cancelled do not count as pending.
    /// </summary>
    public OpenSrsTransferStatus Status { get; }

    /// <summary>
    /// The response code the registry gave with the state.
    /// </summary>
    public int ResponseCode { get; }

    /// <summary>
    /// Whether the transfer is still waiting on the owner, the admin or
    /// the registry.
    /// </summary>
    public bool IsPending => Status is
        OpenSrsTransferStatus.PendingOwner
        or OpenSrsTransferStatus.PendingAdmin
        or OpenSrsTransferStatus.PendingRegistry;

    /// <summary>
    /// The state the registry reported, or null when there was none.
    /// </summary>
    public static OpenSrsTransferState From(OpenSrsReply reply)
    {
        if (!reply.IsOk)
        {
            return null;
        }

        // A missing or unknown status refuses the whole state rather than guessing. 'undef' is a
        // known status and is kept.
        OpenSrsTransferStatus? status = reply.Attributes.Text("status") switch
        {
            "undef" => OpenSrsTransferStatus.Undefined,
            "pending_owner" => OpenSrsTransferStatus.PendingOwner,
            "pending_admin" => OpenSrsTransferStatus.PendingAdmin,
            "pending_registry" => OpenSrsTransferStatus.PendingRegistry,
            "completed" => OpenSrsTransferStatus.Completed,
            "cancelled" => OpenSrsTransferStatus.Cancelled,
            _ => null,
        };

        return status is null
            ? null
            : new OpenSrsTransferState(
                OpenSrsFlags.Read(reply.Attributes.Text("noservice")) == true,
                OpenSrsFlags.Read(reply.Attributes.Text("transferrable")),
                status.Value,
                reply.ResponseCode);
    }
}
