namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
/// The limits the plugin applies, gathered in one place.
/// </summary>
internal static class OpenSrsLimits
{
    public const int MinYears = 1;

    public const int MaxYears = 10;

    public const int FirstSortOrder = 1;

    public const int MaxSuggestions = 100;

    /// <summary>The longest domain name DNS allows in its ASCII form.</summary>
    public const int MaxDomainLength = 253;

    /// <summary>The longest label DNS allows.</summary>
    public const int MaxLabelLength = 63;

    /// <summary>The largest reply that is read, 4 megabytes.</summary>
    public const int MaxReplyBytes = 4 * 1024 * 1024;

    /// <summary>
    /// How deep containers may nest in a reply, so that an answer cannot
    /// recurse until the service runs out of stack.
    /// </summary>
    public const int MaxValueDepth = 16;

    public const int ProfileUsernameLength = 16;

    public const int ProfilePasswordLength = 20;

    /// <summary>
    /// Used both for sending the request and for reading the reply body, each under its own call.
    /// </summary>
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
}
