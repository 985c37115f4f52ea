namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
/// The reseller account one panel talks to, already checked: its username is
/// printable ASCII and its address is one of the API's own hosts.
/// <paramref name="Key"/> signs every request, so it and
/// <paramref name="Username"/> are masked in the text of a connection.
/// </summary>
internal sealed record OpenSrsConnection(
    string Username,
    string Key,
    Uri Endpoint,
    bool TestMode)
{
    /// <summary>
    /// The record's generated text would print the username and key, so this override keeps both
    /// out of logs and exceptions.
    /// </summary>
    public override string ToString() => $"{nameof(OpenSrsConnection)} {{ Username = ***, Key = ***, " +
                                         $"Endpoint = {Endpoint}, TestMode = {TestMode} }}";
}
