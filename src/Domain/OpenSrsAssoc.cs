namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     One structure, the unit of exchange of OpenSRS. Both as a command's attribute rack and as a
///     reply's content.
/// </summary>
internal sealed class OpenSrsAssoc : OpenSrsValue
{
    /// <summary>
    /// The common start for every structure built here. It can be shared because With copies and
    /// never changes the receiver.
    /// </summary>
    public static readonly OpenSrsAssoc Empty = new(new Dictionary<string, OpenSrsValue>(StringComparer.Ordinal));

    private readonly IReadOnlyDictionary<string, OpenSrsValue> _items;

    /// <summary>
    /// Keeps the dictionary as given without copying it. The structure owns it from here on, and
    /// the caller must not change it.
    /// </summary>
    public OpenSrsAssoc(IReadOnlyDictionary<string, OpenSrsValue> items)
    {
        _items = items;
        return;
    }

    public IEnumerable<KeyValuePair<string, OpenSrsValue>> Items => _items;

    /// <summary>Copy of the structure with one more entry; the receiver is never changed.</summary>
    public OpenSrsAssoc With(string key, OpenSrsValue value) =>
        new(new Dictionary<string, OpenSrsValue>(_items, StringComparer.Ordinal) { [key] = value });

    /// <summary>
    /// With replaces the value of a key that is already present, so a later With on the same key
    /// wins.
    /// </summary>
    public OpenSrsValue? Get(string key) => _items.TryGetValue(key, out OpenSrsValue? value) ? value : null;

    /// <summary>The scalar text stored under the key; null when the key is missing or holds a structure.</summary>
    public string? Text(string key) => Get(key) is OpenSrsScalar scalar ? scalar.Text : null;

    /// <summary>The structure stored under the key; null when the key is missing or holds a scalar.</summary>
    public OpenSrsAssoc? Assoc(string key) => Get(key) as OpenSrsAssoc;

    /// <summary>The sub-list stored under the key; null when the key is missing or holds another kind.</summary>
    public OpenSrsList? List(string key) => Get(key) as OpenSrsList;

    public override string ToString() => $"{nameof(OpenSrsAssoc)} ({_items.Count} items)";
}
