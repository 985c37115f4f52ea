namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>The protocol's flags, written as "1" and "0".</summary>
internal static class OpenSrsFlags
{
    /// <summary>True for "1", false for "0", null for anything else.</summary>
    public static bool? Read(string? text) => text switch
    {
        "1" => true,
        "0" => false,
        _ => null
    };
}
