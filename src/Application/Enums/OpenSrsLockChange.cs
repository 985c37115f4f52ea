namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Enums;

/// <summary>The outcome of aligning a domain's registry lock with its service suspension.</summary>
internal enum OpenSrsLockChange
{
    /// <summary>The lock was changed, either newly applied or removed.</summary>
    Changed = 1,

    /// <summary>The lock was already in the requested state and nothing was sent to the registry.</summary>
    Unchanged,

    /// <summary>This TLD's registry does not support a registry-level lock.</summary>
    Unsupported,

    /// <summary>The registry refused the lock change because the domain is in client-hold.</summary>
    Blocked,
}
