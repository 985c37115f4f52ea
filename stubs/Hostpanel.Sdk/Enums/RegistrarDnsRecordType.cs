// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>The kinds of DNS record a panel holds.</summary>
public enum RegistrarDnsRecordType
{
    A,
    Aaaa,
    Cname,
    Mx,
    Srv,
    Txt,
    Ns,
    Caa,
}
