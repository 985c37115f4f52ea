// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A change of a domain's contacts.</summary>
public sealed record RegistrarContactContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarContact Contact, RegistrarRoleContacts RoleContacts);
