namespace Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;

/// <summary>The fixed element names of the OpenSRS XCP request and reply envelope.</summary>
internal static class OpenSrsXmlNames
{
    /// <summary>The declaration line the registry expects ahead of the envelope.</summary>
    public const string Declaration = "<?xml version='1.0' encoding='UTF-8' standalone='no' ?>";

    /// <summary>The root element that wraps every request and reply.</summary>
    public const string Envelope = "OPS_envelope";

    /// <summary>The DTD identifier declared in the envelope header.</summary>
    public const string Dtd = "ops.dtd";

    /// <summary>The header container.</summary>
    public const string Header = "header";

    /// <summary>The version attribute carried by the header.</summary>
    public const string Version = "version";

    /// <summary>The envelope version sent in the header.</summary>
    public const string VersionNumber = "0.9";

    /// <summary>The body container.</summary>
    public const string Body = "body";

    /// <summary>The data block that holds a command or a reply.</summary>
    public const string DataBlock = "data_block";

    /// <summary>A keyed map of named members.</summary>
    public const string Assoc = "dt_assoc";

    /// <summary>An ordered list whose entries carry no key.</summary>
    public const string Array = "dt_array";

    /// <summary>A bare text value.</summary>
    public const string Scalar = "dt_scalar";

    /// <summary>A single child of an array or dictionary.</summary>
    public const string Item = "item";

    /// <summary>The attribute that names each dictionary entry.</summary>
    public const string Key = "key";
}
