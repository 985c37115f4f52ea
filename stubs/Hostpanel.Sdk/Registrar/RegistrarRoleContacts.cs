// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The contacts of the roles beside the registrant; a missing one falls back to the registrant where the registrar needs it.</summary>
public sealed record RegistrarRoleContacts(RegistrarContact? Admin, RegistrarContact? Technical, RegistrarContact? Billing)
{
    public RegistrarContact AdminOr(RegistrarContact fallback) => Admin ?? fallback;

    public RegistrarContact BillingOr(RegistrarContact fallback) => Billing ?? fallback;
}
