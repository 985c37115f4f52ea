namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// What OpenSRS answers when asked about a domain's registrar lock: whether
/// the lock is supported, whether it may be modified, and whether it is set.
/// </summary>
internal sealed class OpenSrsLockState
{
    private OpenSrsLockState(bool supported, bool canModify, bool locked)
    {
        Supported = supported;
        CanModify = canModify;
        Locked = locked;
    }

    /// <summary>
    /// Whether the registry supports the lock for the domain.
    /// </summary>
    public bool Supported { get; }

    /// <summary>
    /// Whether the registry lets the lock be changed, whatever its current state.
    /// </summary>
    public bool CanModify { get; }

    public bool Locked { get; }

    /// <summary>
    /// The lock the reply reported, or null when the reply is not a success
    /// or leaves any of the three flags unreadable.
    /// </summary>
    public static OpenSrsLockState From(OpenSrsReply reply)
    {
        if (!reply.IsOk)
        {
            return null;
        }

        // Each flag must read as plainly on or off; one that cannot be read refuses the whole
        // state rather than defaulting to unlocked.
        bool? supported = OpenSrsFlags.Read(reply.Attributes.Text("domain_supports"));
        bool? canModify = OpenSrsFlags.Read(reply.Attributes.Text("can_modify"));
        bool? locked = OpenSrsFlags.Read(reply.Attributes.Text("lock_state"));

        return supported.HasValue && canModify.HasValue && locked.HasValue
            ? new OpenSrsLockState(supported.Value, canModify.Value, locked.Value)
            : null;
    }
}
