using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using System.Globalization;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;

/// <summary>
/// Parses an OpenSRS reply. The parser runs with DTD processing prohibited and
/// no resolver, so a hostile reply can neither expand entities nor reach the
/// network.
/// </summary>
internal static class OpenSrsXmlReader
{
    private const string DeclarationStart = "<?xml";
    private const string DeclarationEnd = "?>";
    private const string DoctypeStart = "<!DOCTYPE OPS_envelope";
    private const string SystemKeyword = "SYSTEM";
    private const char TagEnd = '>';

    public static OpenSrsReply Read(string text)
    {
        string body = WithoutDoctype(text);

        XDocument document = Load(body);

        // A root other than OPS_envelope, or a missing body or data_block, leaves dataBlock null
        // and is reported as malformed below.
        XElement? dataBlock = document.Root is { Name.LocalName: "OPS_envelope" } root
            ? root.Element("body")?.Element("data_block")
            : null;

        // A data_block with no child container, or one whose container is not a dt_assoc, is
        // malformed.
        if (dataBlock is null ||
            dataBlock.Elements().SingleOrDefault() is not { } container ||
            ReadContainer(container, 0) is not OpenSrsAssoc assoc)
            throw OpenSrsApiException.Malformed();

        bool? success = OpenSrsFlags.Read(assoc.Text("is_success"));

        if (success is null ||
            !int.TryParse(assoc.Text("response_code"), NumberStyles.None, CultureInfo.InvariantCulture, out int code))
            throw OpenSrsApiException.Malformed();

        OpenSrsAssoc attributes = assoc.Get("attributes") switch
        {
            null => OpenSrsAssoc.Empty,
            OpenSrsAssoc value => value,

            // An empty element reads as no attributes
            OpenSrsScalar { Text.Length: 0 } => OpenSrsAssoc.Empty,

            _ => throw OpenSrsApiException.Malformed()
        };

        return new OpenSrsReply(success.Value, code, attributes);
    }

    /// <summary>
    /// Removes a DOCTYPE that names only the API's system identifier, which the
    /// hardened parser would otherwise refuse. Any other DOCTYPE is left in
    /// place for the parser to reject.
    /// </summary>
    private static string WithoutDoctype(string text)
    {
        int position = SkipWhite(text, 0);
        int leading = 0;

        // A declaration is recognized only at the start, ahead of the DOCTYPE
        if (text.AsSpan(position).StartsWith(DeclarationStart, StringComparison.Ordinal))
        {
            // The declaration must have at least one character before its first '>', and that '>'
            // must close "?>". For "<?xml>" the close is at 5, below 6, so the text is left
            // unchanged.
            int close = text.IndexOf(TagEnd, position);

            if (close < position + DeclarationStart.Length + 1 ||
                !text.AsSpan(0, close + 1).EndsWith(DeclarationEnd, StringComparison.Ordinal))
                return text;

            // The declaration is kept in front; whitespace between it and the DOCTYPE is dropped
            // along with the DOCTYPE.
            leading = close + 1;
            position = SkipWhite(text, leading);
        }

        if (!text.AsSpan(position).StartsWith(DoctypeStart, StringComparison.Ordinal))
            return text;

        position = SkipSystemDocument(text, position + DoctypeStart.Length);
        position = SkipWhite(text, position);

        // Only a bare identifier is dropped: an internal subset or any other
        // character before the tag end is left for the hardened parser to decide
        if (position >= text.Length || text[position] != TagEnd)
            return text;

        // The DOCTYPE in "<?xml ...?> <!DOCTYPE OPS_envelope SYSTEM 'ops.dtd'><OPS_envelope>" is
        // removed, leaving "<?xml ...?><OPS_envelope>".
        return text[..leading] + text[(position + 1)..];
    }

    /// <summary>
    /// Returns the index just past the quoted literal. Anything else returns the given position
    /// unchanged, so a DOCTYPE with no identifier, such as "&lt;!DOCTYPE OPS_envelope&gt;", still
    /// reaches its tag end and is removed.
    /// </summary>
    private static int SkipSystemDocument(string text, int position)
    {
        int start = SkipWhite(text, position);

        // Whitespace is required before SYSTEM and before the literal. Without it the next
        // character is not the tag end, and the DOCTYPE stays.
        if (start == position ||
            !text.AsSpan(start).StartsWith(SystemKeyword, StringComparison.Ordinal))
            return position;

        int quote = SkipWhite(text, start + SystemKeyword.Length);

        if (quote == start + SystemKeyword.Length)
            return position;

        // The literal may be single or double quoted and must be 'ops.dtd'
        // or "ops.dtd" exactly.
        foreach (char quoteChar in new[] { '\'', '"' })
        {
            string literal = $"{quoteChar}ops.dtd{quoteChar}";

            if (text.AsSpan(quote).StartsWith(literal, StringComparison.Ordinal))
                return quote + literal.Length;
        }

        return position;
    }

    private static int SkipWhite(string text, int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;

        return position;
    }

    private static XDocument Load(string text)
    {
        // The byte limit doubles as a character count here.
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            MaxCharactersInDocument = OpenSrsLimits.MaxReplyBytes,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true
        };

        try
        {
            using var reader = XmlReader.Create(new StringReader(text), settings);

            return XDocument.Load(reader);
        }
        catch (XmlException)
        {
            // Parser errors, including a DTD the settings prohibit, surface as a malformed reply.
            throw OpenSrsApiException.Malformed();
        }
    }

    /// <summary>
    /// The top container is at depth 0 and each nested item adds one, so containers up to depth 16
    /// are read and one at depth 17 is refused.
    /// </summary>
    private static OpenSrsValue ReadContainer(XElement element, int depth)
    {
        if (depth > OpenSrsLimits.MaxValueDepth)
            throw OpenSrsApiException.Malformed();

        switch (element.Name.LocalName)
        {
            case "dt_assoc":
            {
                // Keys compare ordinally. An item without a key, or a repeated key, fails the
                // whole reply instead of letting one value win.
                var items = new Dictionary<string, OpenSrsValue>(StringComparer.Ordinal);

                foreach (XElement item in element.Elements())
                {
                    if (item.Name.LocalName != "item" ||
                        item.Attribute("key")?.Value is not { } key ||
                        !items.TryAdd(key, ReadItem(item, depth + 1)))
                        throw OpenSrsApiException.Malformed();
                }

                return new OpenSrsAssoc(items);
            }

            case "dt_array":
            {
                var items = new List<OpenSrsValue>();

                // Array items are taken in document order; their key attributes are not read.
                foreach (XElement item in element.Elements())
                {
                    if (item.Name.LocalName != "item")
                        throw OpenSrsApiException.Malformed();

                    items.Add(ReadItem(item, depth + 1));
                }

                return new OpenSrsList(items);
            }

            case "dt_scalar":
                // Value joins all descendant text, so child elements inside a dt_scalar are
                // flattened into one string.
                return new OpenSrsScalar(element.Value);

            default:
                throw OpenSrsApiException.Malformed();
        }
    }

    private static OpenSrsValue ReadItem(XElement item, int depth)
    {
        var children = item.Elements().ToList();

        // An item with no child element is a scalar, including an empty one.
        if (children.Count == 0)
            return new OpenSrsScalar(item.Value);

        // An item holds either text or exactly one container; only whitespace may sit beside the
        // container.
        if (children.Count > 1 ||
            item.Nodes().OfType<XText>().Any(text => !string.IsNullOrWhiteSpace(text.Value)))
            throw OpenSrsApiException.Malformed();

        return ReadContainer(children[0], depth);
    }
}
