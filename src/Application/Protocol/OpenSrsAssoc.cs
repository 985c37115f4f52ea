namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// The child elements of one <dt_assoc>, by the name their field carries. Comparison is ordinal and case-sensitive.
internal sealed class OpenSrsAssoc : OpenSrsValue
{
    /// <summary>
    /// This is the shared starting point for every request. With copies and never alters it, so
    /// Empty stays without fields.
    /// </summary>
    public static readonly OpenSrsAssoc Empty = new OpenSrsAssoc(
        new Dictionary<string, OpenSrsValue>(StringComparer.Ordinal));

    private readonly IReadOnlyDictionary<string, OpenSrsValue> _items;

    public OpenSrsAssoc(IReadOnlyDictionary<string, OpenSrsValue> items)
    {
        _items = items;
    }

    public IEnumerable<KeyValuePair<string, OpenSrsValue>> Items => _items;

    // A copy with one more field, for building a request whose shape depends on what it is asking for.
    public OpenSrsAssoc With(string key, OpenSrsValue value)
    {
        // Setting a key that is already present replaces its value instead of throwing. The last
        // With for a key wins.
        return new OpenSrsAssoc(new Dictionary<string, OpenSrsValue>(_items, StringComparer.Ordinal) { [key] = value });
    }

    public OpenSrsValue? Get(string key)
    {
        return _items.TryGetValue(key, out OpenSrsValue? found) ? found : null;
    }

    public string? Text(string key)
    {
        // Returns null both when the key is absent and when its value is a list or assoc rather
        // than a scalar.
        return (Get(key) as OpenSrsScalar)?.Text;
    }

    public OpenSrsAssoc? Assoc(string key)
    {
        return Get(key) as OpenSrsAssoc;
    }

    public OpenSrsList? List(string key)
    {
        return Get(key) as OpenSrsList;
    }

    public override string ToString()
    {
        return $"{nameof(OpenSrsAssoc)} ({_items.Count} items)";
    }
}
