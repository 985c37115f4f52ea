using System.Collections.Generic;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>A list of values of the protocol.</summary>
internal sealed class OpenSrsList : OpenSrsValue
{
    /// <summary>
    /// The given list is kept, not copied, so later changes to it show in Items.
    /// </summary>
    public OpenSrsList(IReadOnlyList<OpenSrsValue> items)
    {
        Items = items;
    }

    /// <summary>The list's values, in order.</summary>
    public IReadOnlyList<OpenSrsValue> Items { get; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(OpenSrsList)} ({Items.Count} items)";
}
