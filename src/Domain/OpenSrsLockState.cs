namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     What the registry states about the transfer lock of a domain: whether locks are supported for that name at
///     all, whether the lock can be changed, and the current state. Read only from a successful reply that states all
///     three.
/// </summary>
internal sealed class OpenSrsLockState
{
    private OpenSrsLockState(bool supported, bool canModify, bool locked)
    {
        Supported = supported;
        CanModify = canModify;
        Locked = locked;
        return;
    }

    public bool Supported { get; }

    public bool CanModify { get; }

    public bool Locked { get; }

    /// <summary>
    /// Null when the reply is not OK or any of the three flags is missing or not 0 or 1. There is
    /// no partial state, and the caller cannot tell which case applied.
    /// </summary>
    public static OpenSrsLockState? From(OpenSrsReply reply)
    {
        if (!reply.IsOk)
        {
            return null;
        }

        bool? supported = OpenSrsFlags.Read(reply.Attributes.Text("domain_supports"));
        bool? canModify = OpenSrsFlags.Read(reply.Attributes.Text("can_modify"));
        bool? locked = OpenSrsFlags.Read(reply.Attributes.Text("lock_state"));
        if (!supported.HasValue || !canModify.HasValue || !locked.HasValue)
        {
            return null;
        }

        return new OpenSrsLockState(supported.Value, canModify.Value, locked.Value);
    }
}
