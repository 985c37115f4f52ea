using System.Threading;
using System.Threading.Tasks;

using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Extensions;

/// <summary>
/// Shared ways of making the driver's calls.
/// </summary>
internal static class OpenSrsApiExtensions
{
    /// <summary>
    /// Sends a command that is of no use without a success answer, and throws
    /// naming the refusal when another answer comes instead: renewals,
    /// transfer requests and the like.
    /// </summary>
    public static async Task<OpenSrsReply> SendExpectingSuccessAsync(
        this IOpenSrsApi api,
        OpenSrsConnection connection,
        OpenSrsCommand command,
        CancellationToken ct)
    {
        // Transport failures and refusals end in the same exception, carrying the action and the
        // code.
        OpenSrsReply reply = await api.SendAsync(connection, command, ct);

        // Any other code throws, including the accepted-for-processing one that a registration
        // answer reads as pending.
        return reply.IsOk
            ? reply
            : throw OpenSrsApiException.Undecided(command.Action, reply.ResponseCode);
    }
}
