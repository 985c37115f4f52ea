using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Turns the account a panel holds into a connection this plugin will sign
/// with. The username goes into the X-Username header and the key into the
/// X-Signature computation.
/// </summary>
internal static class OpenSrsConnections
{
    public static OpenSrsConnection? From(RegistrarConnection account)
    {
        // Both values are trimmed, because a stray space in the key would change every signature.
        string? username = account.AccountName?.Trim();
        string? key = account.ApiKey?.Trim();

        // A value that is blank after trimming is refused. The username must also be printable
        // ASCII to go into a header.
        if (string.IsNullOrEmpty(username) ||
            string.IsNullOrEmpty(key) ||
            !OpenSrsCharacters.IsPrintableAscii(username))
            return null;

        var endpoint = EndpointOf(account);

        return endpoint is null
            ? null
            : new OpenSrsConnection(username, key, endpoint, account.TestMode);
    }

    /// <summary>
    /// The API a panel is set to is one of this plugin's hosts. A stored
    /// address that is not one is refused rather than signed to, so the key
    /// cannot be sent anywhere else.
    /// </summary>
    private static Uri? EndpointOf(RegistrarConnection account)
    {
        // A blank address falls back to the host for the panel's mode.
        if (string.IsNullOrWhiteSpace(account.ApiUrl))
            return account.TestMode ? OpenSrsHosts.Test : OpenSrsHosts.Live;

        // An address that is not absolute or not served by the mode makes the whole connection
        // null.
        return Uri.TryCreate(account.ApiUrl.Trim(), UriKind.Absolute, out Uri? api) &&
               OpenSrsHosts.Serves(api, account.TestMode)
            ? api
            : null;
    }
}
