/*
 * Builds the request text that OpenSrsApiClient encodes and signs. A fixed declaration is placed
 * in the builder first, then the writer adds the DOCTYPE and the OPS_envelope, header, body and
 * data_block shell. The command becomes one dt_assoc holding protocol, action, object and, when
 * present, attributes. Values are written recursively: scalars as text, assocs as dt_assoc and
 * lists as dt_array. An ArgumentException from the writer becomes an invalid-request error.
 */
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using System.Globalization;
using System.Xml;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;

/// <summary>
/// Writes an OpenSRS request envelope: the XCP protocol, the action and object
/// of the command, and its attributes when it has any.
/// </summary>
internal static class OpenSrsXmlWriter
{
    public static string Write(OpenSrsCommand command)
    {
        // The declaration is written by hand and the writer's own is omitted, because an XmlWriter
        // over a StringBuilder would declare utf-16 while the body is sent as UTF-8.
        var builder = new System.Text.StringBuilder(
            "<?xml version='1.0' encoding='UTF-8' standalone='no' ?>");

        // CheckCharacters refuses characters XML cannot carry, which is
        // reported as an invalid request
        var settings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = false,
            CheckCharacters = true,
            ConformanceLevel = ConformanceLevel.Document
        };

        try
        {
            // The using declaration disposes, and so flushes, the writer when the try block ends,
            // before builder.ToString reads the text.
            using var writer = XmlWriter.Create(builder, settings);

            // The DOCTYPE names the API's system identifier only
            writer.WriteDocType("OPS_envelope", null, "ops.dtd", null);

            writer.WriteStartElement("OPS_envelope");
            writer.WriteStartElement("header");
            writer.WriteElementString("version", "0.9");
            // This closes header. The three closings after the data block end data_block, body and
            // OPS_envelope, in that order.
            writer.WriteEndElement();
            writer.WriteStartElement("body");
            writer.WriteStartElement("data_block");

            WriteAssoc(writer, Envelope(command));

            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        catch (ArgumentException)
        {
            throw OpenSrsApiException.InvalidRequest();
        }

        return builder.ToString();
    }

    private static OpenSrsAssoc Envelope(OpenSrsCommand command)
    {
        OpenSrsAssoc envelope = OpenSrsAssoc.Empty
            .With("protocol", "XCP")
            .With("action", OpenSrsWireNames.For(command.Action))
            .With("object", OpenSrsWireNames.For(command.Target));

        // Attributes are left out only when they are null; an empty attributes assoc is still
        // written, as an empty dt_assoc.
        return command.Attributes is null ? envelope : envelope.With("attributes", command.Attributes);
    }

    private static void WriteAssoc(XmlWriter writer, OpenSrsAssoc assoc)
    {
        writer.WriteStartElement("dt_assoc");

        foreach ((string key, OpenSrsValue value) in assoc.Items)
            WriteItem(writer, key, value);

        writer.WriteEndElement();
    }

    private static void WriteList(XmlWriter writer, OpenSrsList list)
    {
        writer.WriteStartElement("dt_array");

        // Array items are keyed by their index, such as "0", "1" and "2", formatted with the
        // invariant culture so the digits are always plain ASCII.
        for (int i = 0; i < list.Items.Count; i++)
            WriteItem(writer, i.ToString(CultureInfo.InvariantCulture), list.Items[i]);

        writer.WriteEndElement();
    }

    private static void WriteItem(XmlWriter writer, string key, OpenSrsValue value)
    {
        writer.WriteStartElement("item");
        writer.WriteAttributeString("key", key);

        switch (value)
        {
            case OpenSrsScalar scalar:
                writer.WriteString(scalar.Text);
                break;

            case OpenSrsAssoc assoc:
                WriteAssoc(writer, assoc);
                break;

            case OpenSrsList list:
                WriteList(writer, list);
                break;

            default:
                // InvalidOperationException is not an ArgumentException, so it escapes the catch
                // in Write instead of becoming an invalid-request error.
                throw new InvalidOperationException("Not a value of the protocol.");
        }

        // WriteEndElement would collapse an empty scalar to a self-closed tag
        writer.WriteFullEndElement();
    }
}
