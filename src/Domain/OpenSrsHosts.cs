namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
/// The addresses settings may name: one host per environment.
/// </summary>
internal static class OpenSrsHosts
{
    public static readonly Uri Live = new("https://rr-n1-tor.opensrs.net:55443/");

    public static readonly Uri Test = new("https://horizon.opensrs.net:55443/");

    /// <summary>
    /// Whether an address is one of this plugin's own hosts: HTTPS, no
    /// userinfo, no query or fragment, then the environment's host and port.
    /// </summary>
    public static bool Serves(Uri address, bool testMode)
    {
        if (address.Scheme != Uri.UriSchemeHttps ||
            address.UserInfo.Length > 0 ||
            address.Query.Length > 0 ||
            address.Fragment.Length > 0)
            return false;

        // The test host is accepted in either mode, but the live host only when test mode is off.
        return IsApi(address, Test) || (!testMode && IsApi(address, Live));
    }

    private static bool IsApi(Uri address, Uri api) =>
        string.Equals(address.Host, api.Host, StringComparison.OrdinalIgnoreCase) &&
        address.Port == api.Port;
}
