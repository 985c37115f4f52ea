namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// How the gate resolved a domain: held on the account, missing from it, or denied because the
/// connection is no OpenSRS account.
/// </summary>
internal sealed class OpenSrsResolution
{
    private OpenSrsResolution(OpenSrsHeldDomain? held, bool isDenied)
    {
        Held = held;
        IsDenied = isDenied;
    }

    /// <summary>The domain as held, or null where it did not resolve.</summary>
    public OpenSrsHeldDomain? Held { get; }

    /// <summary>Whether the connection is no OpenSRS account.</summary>
    public bool IsDenied { get; }

    public static OpenSrsResolution Found(OpenSrsHeldDomain held) => new(held, false);

    public static OpenSrsResolution Missing() => new(null, false);

    public static OpenSrsResolution Denied() => new(null, true);
}
