// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A transfer-in order.</summary>
public sealed record RegistrarTransferContext(
    RegistrarConnection Connection,
    string DomainName,
    string EppCode,
    IReadOnlyDictionary<string, string> ExtendedAttributes,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts,
    bool WhoisPrivacy);
