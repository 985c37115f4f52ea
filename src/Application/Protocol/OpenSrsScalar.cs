namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// A value as the protocol carries it: a leaf carrying exactly what the
/// registry reports.
/// </summary>
internal sealed class OpenSrsScalar : OpenSrsValue
{
    /// <summary>
    /// The text is kept as given, without trimming.
    /// </summary>
    public OpenSrsScalar(string text)
    {
        Text = text;
    }

    public string Text { get; }

    /// <summary>
    /// The protocol's flags are '1' and '0'.
    /// </summary>
    public static OpenSrsScalar Flag(bool on)
    {
        return new OpenSrsScalar(on ? "1" : "0");
    }

    public override string ToString()
    {
        // The text may be personal data, so it is kept out of the
        // string form.
        return "OpenSrsScalar";
    }
}
