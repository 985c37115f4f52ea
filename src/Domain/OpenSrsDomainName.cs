using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
/// A domain name in its lower-case ASCII form: at least two labels, each made
/// of letters, digits and inner hyphens.
/// </summary>
internal sealed class OpenSrsDomainName
{
    private const char LabelSeparator = '.';
    private const char Hyphen = '-';
    private const int MinLabels = 2;

    public string Value { get; }

    /// <param name="text">A domain a client typed.</param>
    public static OpenSrsDomainName? Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        string ascii;

        try
        {
            // Trailing dots are removed first, so "example.com." maps like "example.com". Text
            // IdnMapping cannot map becomes null.
            ascii = new IdnMapping()
                .GetAscii(text.Trim().TrimEnd(LabelSeparator))
                .ToLowerInvariant();
        }
        catch (ArgumentException)
        {
            return null;
        }

        // The limit applies to the ASCII form, so a short Unicode name can exceed it once encoded.
        if (ascii.Length is 0 or > OpenSrsLimits.MaxDomainLength)
            return null;

        string[] labels = ascii.Split(LabelSeparator);

        // An unqualified name has nothing to register
        if (labels.Length < MinLabels)
            return null;

        if (labels.Any(label => label.Length > OpenSrsLimits.MaxLabelLength || !IsLabel(label)))
            return null;

        return new OpenSrsDomainName(ascii);
    }

    private static bool IsLabel(string label)
    {
        // An empty label, as in "a..com", fails here, as does a label that starts or ends with a
        // hyphen.
        return label.Length > 0 &&
               label[0] != Hyphen &&
               label[^1] != Hyphen &&
               label.All(character => character is (>= 'a' and <= 'z') or
                   (>= '0' and <= '9') or Hyphen);
    }

    private OpenSrsDomainName(string value) => Value = value;

    public override string ToString() => Value;
}
