// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OpenSrsServer;

/// <summary>
/// Reads a command envelope and writes a reply envelope. Values are a string (dt_scalar or plain
/// item text), a Dictionary (dt_assoc) or a List (dt_array).
/// </summary>
public static class OpenSrsEnvelope
{
    private const string Head = "<?xml version='1.0' encoding='UTF-8' standalone='no' ?><!DOCTYPE OPS_envelope SYSTEM 'ops.dtd'>";

    /// <summary>The command a body carries, or null when it is no such envelope.</summary>
    public static OpenSrsStandInCommand? ReadCommand(byte[] body)
    {
        try
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using var reader = XmlReader.Create(new MemoryStream(body), settings);
            var root = XDocument.Load(reader).Root;
            var block = root?.Name == "OPS_envelope" ? root.Element("body")?.Element("data_block")?.Element("dt_assoc") : null;
            if (block is null || Read(block) is not Dictionary<string, object> envelope) return null;
            if (envelope.GetValueOrDefault("action") is not string action ||
                envelope.GetValueOrDefault("object") is not string target) return null;
            var attributes = envelope.GetValueOrDefault("attributes") switch
            {
                null => [],
                Dictionary<string, object> assoc => assoc,
                _ => null,
            };
            return attributes is null ? null : new OpenSrsStandInCommand(action.ToUpperInvariant(), target.ToUpperInvariant(), attributes);
        }
        catch (Exception ex) when (ex is XmlException or ArgumentException)
        {
            return null;
        }
    }

    /// <summary>The reply as the bytes of an envelope.</summary>
    public static byte[] WriteReply(OpenSrsStandInReply reply)
    {
        var envelope = new Dictionary<string, object>
        {
            ["protocol"] = "XCP",
            ["action"] = "REPLY",
            ["object"] = "DOMAIN",
            ["is_success"] = reply.IsSuccess ? "1" : "0",
            ["response_code"] = reply.Code.ToString(CultureInfo.InvariantCulture),
            ["response_text"] = reply.Text,
            ["attributes"] = reply.Attributes,
        };
        var root = new XElement("OPS_envelope",
            new XElement("header", new XElement("version", "0.9")),
            new XElement("body", new XElement("data_block", Write(envelope))));
        return Encoding.UTF8.GetBytes(Head + root.ToString(SaveOptions.DisableFormatting));
    }

    private static object? Read(XElement container) => container.Name.LocalName switch
    {
        "dt_assoc" => container.Elements("item").ToDictionary(
            item => (string?)item.Attribute("key") ?? throw new XmlException("An item without a key."), ReadItem),
        "dt_array" => container.Elements("item").Select(ReadItem).ToList(),
        "dt_scalar" => container.Value,
        _ => null,
    };

    private static object ReadItem(XElement item) =>
        item.Elements().FirstOrDefault() is { } container
            ? Read(container) ?? throw new XmlException("Not a value of the protocol.")
            : item.Value;

    private static XElement Write(object value) => value switch
    {
        Dictionary<string, object> assoc => new XElement("dt_assoc",
            assoc.Select(pair => new XElement("item", new XAttribute("key", pair.Key), Content(pair.Value)))),
        List<object> list => new XElement("dt_array",
            list.Select((entry, i) => new XElement("item", new XAttribute("key", i), Content(entry)))),
        _ => throw new ArgumentException("Not a container of the protocol.", nameof(value)),
    };

    private static object Content(object value) => value is string text ? text : Write(value);
}
