/*
 * Carries one OpenSrsApiFailure kind with a readable message, and can only be built through its
 * static factories because the constructor is private. Each factory fixes both the kind and the
 * wording; Undecided and Incomplete also name the action through OpenSrsWireNames. No factory
 * passes an inner exception, so InnerException stays null for every instance.
 */
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

internal sealed class OpenSrsApiException : Exception
{
    private OpenSrsApiException(OpenSrsApiFailure failure, string message, Exception? inner)
        : base(message, inner)
    {
        Failure = failure;
        return;
    }

    /// <summary>
    /// This is the kind to branch on; the message is only wording, and two factories can share one
    /// kind.
    /// </summary>
    public OpenSrsApiFailure Failure { get; }

    public static OpenSrsApiException Transport() =>
        new(OpenSrsApiFailure.Transport, "OpenSRS could not be reached or its answer could not be read.", null);

    public static OpenSrsApiException HttpStatus(int status) =>
        new(OpenSrsApiFailure.HttpStatus, $"OpenSRS answered with HTTP status {status}.", null);

    public static OpenSrsApiException Redirected() =>
        new(OpenSrsApiFailure.Redirected, "The exchange with OpenSRS ended at an address that is not a host of OpenSRS.", null);

    public static OpenSrsApiException Malformed() =>
        new(OpenSrsApiFailure.Malformed, "OpenSRS answered with something that is not a document of its protocol.", null);

    public static OpenSrsApiException Authentication() =>
        new(OpenSrsApiFailure.Authentication, "OpenSRS did not authenticate the reseller.", null);

    /// <summary>
    /// Used when a reply's response code fits none of the cases the plugin sorts; the raw code goes
    /// into the message unchanged.
    /// </summary>
    public static OpenSrsApiException Undecided(OpenSrsAction action, int responseCode) =>
        new(
            OpenSrsApiFailure.Undecided,
            $"OpenSRS answered {OpenSrsWireNames.For(action)} with response code {responseCode}, which the plugin "
                + $"does not classify.",
            null
        );

    /// <summary>
    /// Shares the Malformed kind with the Malformed factory, so the two differ only in their
    /// message.
    /// </summary>
    public static OpenSrsApiException Incomplete(OpenSrsAction action) =>
        new(
            OpenSrsApiFailure.Malformed,
            $"OpenSRS answered {OpenSrsWireNames.For(action)} without a field the plugin needs.",
            null
        );

    public static OpenSrsApiException Queued() =>
        new(
            OpenSrsApiFailure.Queued,
            "OpenSRS put the order in its pending queue instead of carrying it out. Check the pending orders of the reseller account.",
            null
        );

    public static OpenSrsApiException InvalidRequest() =>
        new(OpenSrsApiFailure.InvalidRequest, "The command holds a character that XML cannot carry, so nothing was sent.", null);
}
