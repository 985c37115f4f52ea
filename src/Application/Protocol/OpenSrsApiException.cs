using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// What went wrong talking to OpenSRS, as a number the operation can act on rather than a sentence.
internal sealed class OpenSrsApiException : Exception
{
    /// <summary>
    /// Every instance comes from a factory below, so each Failure kind always arrives with its
    /// matching message.
    /// </summary>
    private OpenSrsApiException(OpenSrsApiFailure failure, string message, Exception? inner)
        : base(message, inner)
    {
        Failure = failure;
    }

    /// <summary>
    /// Callers branch on this value. The message is only for people to read.
    /// </summary>
    public OpenSrsApiFailure Failure { get; }

    public static OpenSrsApiException Transport()
    {
        return new OpenSrsApiException(OpenSrsApiFailure.Transport, "OpenSRS could not be reached or its answer could not be read.", null);
    }

    public static OpenSrsApiException HttpStatus(int status)
    {
        // The status appears only in the message. Callers see just the HttpStatus kind.
        return new OpenSrsApiException(OpenSrsApiFailure.HttpStatus, $"OpenSRS answered with HTTP status {status}.", null);
    }

    // The exchange ended at an address that is not one of OpenSRS' own hosts.
    public static OpenSrsApiException Redirected()
    {
        return new OpenSrsApiException(OpenSrsApiFailure.Redirected, "The exchange with OpenSRS ended at an address that is not a host of OpenSRS.", null);
    }

    public static OpenSrsApiException Malformed()
    {
        return new OpenSrsApiException(OpenSrsApiFailure.Malformed, "OpenSRS answered with something that is not a document of its protocol.", null);
    }

    public static OpenSrsApiException Authentication()
    {
        return new OpenSrsApiException(OpenSrsApiFailure.Authentication, "OpenSRS did not authenticate the reseller.", null);
    }

    // A response code the plugin does not classify, reported as such instead of being treated as success or failure.
    public static OpenSrsApiException Undecided(OpenSrsAction action, int responseCode)
    {
        // The action appears under its wire name, so the message matches what was actually sent.
        return new OpenSrsApiException(
            OpenSrsApiFailure.Undecided,
            $"OpenSRS answered {OpenSrsWireNames.For(action)} with response code {responseCode}, which the plugin " +
            "does not classify.",
            null);
    }

    // The answer omits a field its caller needs; that is a protocol fault.
    public static OpenSrsApiException Incomplete(OpenSrsAction action)
    {
        // This reuses the Malformed kind, so callers handle a missing field the same way as an
        // unreadable answer.
        return new OpenSrsApiException(
            OpenSrsApiFailure.Malformed,
            "OpenSRS answered " + OpenSrsWireNames.For(action) + " without a field the plugin needs.",
            null);
    }

    // The order was not carried out but put in OpenSRS' pending queue.
    public static OpenSrsApiException Queued()
    {
        return new OpenSrsApiException(
            OpenSrsApiFailure.Queued,
            "OpenSRS put the order in its pending queue instead of carrying it out. Check the pending orders of the reseller account.",
            null);
    }

    // The command holds a character XML cannot carry; nothing is sent.
    public static OpenSrsApiException InvalidRequest()
    {
        return new OpenSrsApiException(
            OpenSrsApiFailure.InvalidRequest,
            "The command holds a character that XML cannot carry, so nothing was sent.",
            null);
    }
}
