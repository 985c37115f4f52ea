namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// What may legally travel in a document, asked once where a document of the wire is written.
internal static class OpenSrsCharacters
{
    private const char FirstPrintable = ' ';
    private const char LastPrintable = '~';

    // Whether XML can carry this text at all. A surrogate pair counts as one character; a surrogate standing alone does not pass.
    public static bool IsCarriedByXml(string? text)
    {
        if (text == null)
        {
            // Null counts as carried, because there is nothing to write.
            return true;
        }

        for (int i = 0; i < text.Length; i++)
        {
            char character = text[i];

            if (char.IsHighSurrogate(character) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
            {
                // Skips the low half so it is not judged alone. A low surrogate with no high one
                // before it, or a high one at the end, fails.
                i++;
                continue;
            }

            if (!IsXmlCharacter(character))
            {
                return false;
            }
        }

        return true;
    }

    // Whether every character is printable ASCII, from space to tilde.
    public static bool IsPrintableAscii(string text)
    {
        // An empty string passes, because All is true when there is nothing to test.
        return text.All(character => character is >= FirstPrintable and <= LastPrintable);
    }

    // The characters XML 1.0 allows, outside the surrogate blocks.
    private static bool IsXmlCharacter(char character)
    {
        // Below space, only tab, line feed and carriage return pass. U+FFFE and U+FFFF never pass.
        return character is '\t' or '\n' or '\r' or (>= '\x20' and <= '\uD7FF') or (>= '\uE000' and <= '\uFFFD');
    }
}
