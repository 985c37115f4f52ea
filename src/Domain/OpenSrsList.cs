namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     An ordered run of values, the array of the protocol.
/// </summary>
internal sealed class OpenSrsList : OpenSrsValue
{
    /// <summary>
    /// Items are kept as given and in the order they arrived.
    /// </summary>
    public OpenSrsList(IReadOnlyList<OpenSrsValue> items)
    {
        Items = items;
        return;
    }

    public IReadOnlyList<OpenSrsValue> Items { get; }

    public override string ToString() => $"{nameof(OpenSrsList)} ({Items.Count} items)";
}
