// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A registration order.</summary>
public sealed record RegistrarRegisterContext(
    RegistrarConnection Connection,
    string DomainName,
    int Years,
    IReadOnlyList<string> Nameservers,
    IReadOnlyDictionary<string, string> ExtendedAttributes,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts,
    bool WhoisPrivacy,
    bool AutoRenew);
