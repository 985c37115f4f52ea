using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;
using Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>The envelope written and read, and the request signature.</summary>
public sealed class XmlTests
{
    private static string Envelope(string block, string doctype = "<!DOCTYPE OPS_envelope SYSTEM 'ops.dtd'>") =>
        $"<?xml version='1.0' encoding='UTF-8' standalone='no' ?>{doctype}<OPS_envelope><header><version>0.9</version></header>" +
        $"<body><data_block>{block}</data_block></body></OPS_envelope>";

    private static void AssertMalformed(string text) =>
        Assert.Equal(OpenSrsApiFailure.Malformed, Assert.Throws<OpenSrsApiException>(() => OpenSrsXmlReader.Read(text)).Failure);

    [Fact]
    public void Read_gives_the_success_the_code_and_the_nested_attributes()
    {
        var reply = OpenSrsXmlReader.Read(Envelope(
            "<dt_assoc><item key='is_success'>1</item><item key='response_code'>200</item><item key='attributes'><dt_assoc>" +
            "<item key='balance'>12.50</item><item key='hosts'><dt_array><item key='0'><dt_assoc><item key='name'>ns1.example.org</item>" +
            "</dt_assoc></item></dt_array></item></dt_assoc></item></dt_assoc>"));

        Assert.True(reply.IsOk);
        Assert.Equal("12.50", reply.Attributes.Text("balance"));
        var host = Assert.IsType<OpenSrsAssoc>(Assert.Single(reply.Attributes.List("hosts")!.Items));
        Assert.Equal("ns1.example.org", host.Text("name"));
    }

    [Fact]
    public void Read_refuses_documents_that_are_no_reply()
    {
        AssertMalformed("not xml");
        AssertMalformed("<other/>");
        AssertMalformed(Envelope("<dt_assoc><item key='is_success'>1</item></dt_assoc>"));
        AssertMalformed(Envelope("<dt_assoc><item key='is_success'>yes</item><item key='response_code'>200</item></dt_assoc>"));
        AssertMalformed(Envelope("<dt_assoc><item key='a'>1</item><item key='a'>2</item></dt_assoc>"));
    }

    [Fact]
    public void Read_refuses_a_doctype_other_than_the_api_one()
    {
        const string block = "<dt_assoc><item key='is_success'>1</item><item key='response_code'>200</item></dt_assoc>";
        Assert.True(OpenSrsXmlReader.Read(Envelope(block)).IsOk);
        AssertMalformed(Envelope(block, "<!DOCTYPE OPS_envelope SYSTEM 'other.dtd'>"));
        AssertMalformed(Envelope(block, "<!DOCTYPE OPS_envelope [<!ENTITY x 'y'>]>"));
    }

    [Fact]
    public void Read_refuses_nesting_past_the_depth_limit()
    {
        static string Nested(int depth) => depth == 0
            ? "<dt_assoc><item key='leaf'>x</item></dt_assoc>"
            : $"<dt_assoc><item key='next'>{Nested(depth - 1)}</item></dt_assoc>";
        string Reply(int depth) => Envelope(
            $"<dt_assoc><item key='is_success'>1</item><item key='response_code'>200</item><item key='attributes'>{Nested(depth)}</item></dt_assoc>");

        Assert.True(OpenSrsXmlReader.Read(Reply(OpenSrsLimits.MaxValueDepth - 1)).IsOk);
        AssertMalformed(Reply(OpenSrsLimits.MaxValueDepth));
    }

    [Fact]
    public void Write_puts_the_command_in_the_envelope_and_the_signature_is_the_double_md5()
    {
        var command = OpenSrsCommands.Lookup(OpenSrsDomainName.Parse("example.com")!);
        string text = OpenSrsXmlWriter.Write(command);

        var block = XDocument.Parse(text).Root!.Element("body")!.Element("data_block")!.Element("dt_assoc")!;
        string Item(XElement assoc, string key) => assoc.Elements("item").Single(item => (string?)item.Attribute("key") == key).Value;
        Assert.Equal("XCP", Item(block, "protocol"));
        Assert.Equal("LOOKUP", Item(block, "action"));
        Assert.Equal("DOMAIN", Item(block, "object"));
        var attributes = block.Elements("item").Single(item => (string?)item.Attribute("key") == "attributes").Element("dt_assoc")!;
        Assert.Equal("example.com", Item(attributes, "domain"));

        byte[] body = Encoding.UTF8.GetBytes(text);
        string inner = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text + "key")));
        Assert.Equal(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(inner + "key"))), OpenSrsSignature.Sign(body, "key"));
    }

    [Fact]
    public void Write_refuses_a_character_xml_cannot_carry()
    {
        var command = new OpenSrsCommand(OpenSrsAction.Get, OpenSrsObject.Domain, OpenSrsAssoc.Empty.With("domain", "a\u0001b"));
        Assert.Equal(OpenSrsApiFailure.InvalidRequest,
            Assert.Throws<OpenSrsApiException>(() => OpenSrsXmlWriter.Write(command)).Failure);
    }
}
