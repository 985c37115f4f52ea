namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     Which characters a text can carry to OpenSRS.
/// </summary>
internal static class OpenSrsCharacters
{
    /// <summary>
    /// Space through tilde is 0x20 to 0x7E, the printable US-ASCII range.
    /// </summary>
    private const char FirstPrintable = ' ';
    private const char LastPrintable = '~';

    /// <summary>
    ///     Whether every character of the text may stand in an XML document; a surrogate pair counts as one character,
    ///     a lone surrogate as none. A missing text carries nothing and is accepted.
    /// </summary>
    public static bool IsCarriedByXml(string? text)
    {
        if (text is null)
        {
            return true;
        }

        for (int index = 0; index < text.Length; index++)
        {
            char character = text[index];
            // A high surrogate directly followed by a low one is a valid pair, and both halves are
            // skipped. Any other surrogate falls to IsXmlCharacter, whose ranges leave out D800 to
            // DFFF, so it fails.
            if (char.IsHighSurrogate(character) && index + 1 < text.Length && char.IsLowSurrogate(text[index + 1]))
            {
                index++;
            }
            else if (!IsXmlCharacter(character))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    ///     Whether the text holds only printable US-ASCII characters.
    /// </summary>
    public static bool IsPrintableAscii(string text) =>
        text.All(character => character is >= FirstPrintable and <= LastPrintable);

    /// <summary>
    /// U+FFFE and U+FFFF are outside the ranges, and so are control characters other than tab, line
    /// feed and carriage return.
    /// </summary>
    private static bool IsXmlCharacter(char character) =>
        character is '\t' or '\n' or '\r' or (>= FirstPrintable and <= '\uD7FF') or (>= '\uE000' and <= '\uFFFD');
}
