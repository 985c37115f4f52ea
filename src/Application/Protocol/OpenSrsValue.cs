namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// A value exchanged over the protocol: a leaf, a list, or an association
/// of named values.
/// </summary>
internal abstract class OpenSrsValue
{
    /// <summary>
    /// Lets a plain string stand where a value is expected, as a scalar.
    /// </summary>
    public static implicit operator OpenSrsValue(string text)
    {
        return new OpenSrsScalar(text);
    }
}
