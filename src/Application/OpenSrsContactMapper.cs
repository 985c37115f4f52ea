using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
/// Maps the <see cref="RegistrarContact"/> to and from an OpenSRS profile, and
/// decides whether one is carriable before anything is sent. A phone number held in its
/// E.164 form is converted to the gateway's form as it leaves the plugin.
/// </summary>
internal static class OpenSrsContactMapper
{
    /// <summary>
    /// Every key is always present. A missing organization or second address line goes as an empty
    /// string, and address3 always goes empty.
    /// </summary>
    public static OpenSrsAssoc ToOpenSrs(RegistrarContact contact)
    {
        return OpenSrsAssoc.Empty
            .With("first_name", contact.FirstName)
            .With("last_name", contact.LastName)
            .With("org_name", contact.Organization ?? string.Empty)
            .With("email", contact.Email)
            .With("phone", PhoneOf(contact))
            .With("address1", contact.Address1)
            .With("address2", contact.Address2 ?? string.Empty)
            .With("address3", string.Empty)
            .With("city", contact.City)
            .With("state", contact.State)
            .With("postal_code", contact.PostalCode)
            .With("country", contact.Country);
    }

    /// <summary>
    /// Whether every field goes down an XML link verbatim; refusing here keeps such a contact
    /// from being handed to the gateway.
    /// </summary>
    public static bool IsSendable(RegistrarContact contact)
    {
        // The phone is checked in the form that is sent, not as stored.
        string?[] fields =
        [
            contact.FirstName, contact.LastName, contact.Organization, contact.Email,
            PhoneOf(contact), contact.Address1, contact.Address2, contact.City,
            contact.State, contact.PostalCode, contact.Country
        ];
        return fields.All(OpenSrsCharacters.IsCarriedByXml);
    }

    /// <summary>
    /// Builds the role profiles for a registration, filling a missing admin or billing role
    /// from the registrant. A missing technical role is left out.
    /// </summary>
    public static OpenSrsContactSet ToContactSet(RegistrarContact registrant, RegistrarRoleContacts roles)
    {
        // Admin and billing fall back to the registrant. A missing technical role leaves that slot
        // null, so no technical profile is built.
        return new OpenSrsContactSet(
            ToOpenSrs(registrant),
            ToOpenSrs(roles.AdminOr(registrant)),
            ToOpenSrs(roles.BillingOr(registrant)),
            roles.Technical is null ? null : ToOpenSrs(roles.Technical));
    }

    /// <summary>
    /// Whether all four role profiles can be carried — <see cref="IsSendable(RegistrarContact)"/> for each of them.
    /// </summary>
    public static bool IsSendable(RegistrarContact registrant, RegistrarRoleContacts roles)
    {
        if (!IsSendable(registrant)) return false;
        // A missing admin or billing role needs no check of its own, because its fallback is the
        // registrant, which was checked above.
        if (roles.Admin is not null && !IsSendable(roles.Admin)) return false;
        if (roles.Technical is not null && !IsSendable(roles.Technical)) return false;
        return roles.Billing is null || IsSendable(roles.Billing);
    }

    /// <summary>
    /// Reads a profile back from OpenSRS, or null if it is too incomplete to be a contact.
    /// </summary>
    public static RegistrarContact? ToContact(OpenSrsAssoc owner)
    {
        string? first = owner.Text("first_name");
        string? last = owner.Text("last_name");
        string? email = owner.Text("email");
        string? phone = owner.Text("phone");
        string? address = owner.Text("address1");
        string? city = owner.Text("city");
        string? state = owner.Text("state");
        string? postalCode = owner.Text("postal_code");
        string? country = owner.Text("country");
        // All nine fields are required, and any one missing gives null. Organization and address2
        // are optional.
        if (first is null || last is null || email is null || phone is null || address is null
            || city is null || state is null || postalCode is null || country is null)
            return null;

        // Blank optional fields become null, so an org_name sent as "" reads back equal to a
        // contact with no organization.
        return new RegistrarContact(
            first, last, Optional(owner, "org_name"), email, phone, address,
            Optional(owner, "address2"), city, state, postalCode, country);
    }

    /// <summary>
    /// The contact as it is stored, with surrounding spaces removed. An address that differs only
    /// in that is the same address, so the comparison against OpenSRS must not call it changed.
    /// </summary>
    public static RegistrarContact Normalize(RegistrarContact contact) => new(
        contact.FirstName.Trim(),
        contact.LastName.Trim(),
        NullIfBlank(contact.Organization),
        contact.Email.Trim(),
        PhoneOf(contact).Trim(),
        contact.Address1.Trim(),
        NullIfBlank(contact.Address2),
        contact.City.Trim(),
        contact.State.Trim(),
        contact.PostalCode.Trim(),
        contact.Country.Trim());

    /// <summary>
    /// The role profiles as they are stored, each trimmed — what <see cref="IsHeld"/> compares
    /// OpenSRS against.
    /// </summary>
    public static RegistrarRoleContacts Normalize(RegistrarRoleContacts roles) => new(
        roles.Admin is null ? null : Normalize(roles.Admin),
        roles.Technical is null ? null : Normalize(roles.Technical),
        roles.Billing is null ? null : Normalize(roles.Billing));

    /// <summary>
    /// Whether OpenSRS already holds a contact equal to the one being written, so the change can
    /// be reported as already done rather than pushed at the registry.
    /// </summary>
    public static bool IsHeld(RegistrarContact? wanted, OpenSrsAssoc? held)
    {
        // A role that was not asked for counts as held. A held profile too incomplete to read
        // counts as not held, so the change is sent.
        if (wanted is null) return true;
        if (held is null) return false;
        RegistrarContact? surfaced = ToContact(held);
        return surfaced is not null && Normalize(surfaced) == Normalize(wanted);
    }

    /// <summary>
    /// The phone in the gateway's form when an E.164 value is on hand, otherwise the phone text
    /// as stored.
    /// </summary>
    private static string PhoneOf(RegistrarContact contact) => contact.PhoneNumber?.ToEpp() ?? contact.Phone;

    /// <summary>
    /// A value that is absent and one that is blank both give null. This matches Normalize, which
    /// keeps the comparison in IsHeld symmetric.
    /// </summary>
    private static string? Optional(OpenSrsAssoc owner, string key) => NullIfBlank(owner.Text(key));

    /// <summary>
    /// For example, "  " gives null and " Acme " gives "Acme".
    /// </summary>
    private static string? NullIfBlank(string? text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();
}
