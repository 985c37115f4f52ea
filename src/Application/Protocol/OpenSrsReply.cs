using System.Linq;

using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// A reply as the registry gave it: transport success, and whether the
/// registry answered the command with its success code.
/// </summary>
internal sealed record OpenSrsReply(
    bool IsSuccess,
    int ResponseCode,
    OpenSrsAssoc Attributes)
{
    /// <summary>
    /// Both must hold. A transport success with another code, such as the lookup's available code,
    /// is not ok.
    /// </summary>
    public bool IsOk => IsSuccess && Is(OpenSrsResponseCode.Success);

    /// <summary>
    /// Whether the registry answered the command with this code.
    /// </summary>
    public bool Is(OpenSrsResponseCode code)
    {
        return ResponseCode == (int)code;
    }

    /// <summary>
    /// Whether the registry answered with any of these codes.
    /// </summary>
    public bool IsAnyOf(params OpenSrsResponseCode[] codes)
    {
        // An empty set of codes matches nothing.
        return codes.Any(Is);
    }
}
