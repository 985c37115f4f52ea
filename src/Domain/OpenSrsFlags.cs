namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     The flags of the protocol, which OpenSRS writes as <c>1</c> and <c>0</c>.
/// </summary>
internal static class OpenSrsFlags
{
    /// <summary>The flag the text states; null when the text is absent or is neither <c>1</c> nor <c>0</c>.</summary>
    public static bool? Read(string? text) =>
        text switch
        {
            "1" => true,
            "0" => false,
            _ => null,
        };
}
