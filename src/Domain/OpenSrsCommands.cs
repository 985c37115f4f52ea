/*
 * Turns each plugin request into a full OpenSrsCommand by chaining OpenSrsAssoc.With, where every
 * step returns a new structure, so the shared OpenSrsAssoc.Empty is never altered. Domain commands
 * start from OnDomain, which puts the name under "domain". Property changes go through Modify,
 * which adds the "data" selector and an affect_domains flag of false before the caller's key, and
 * ToCommand then wraps them as a Modify action. Numbers are written by Number and booleans through
 * OpenSrsScalar.Flag.
 */
using System.Globalization;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     The commands of the plugin, written as complete orders of the OpenSRS reseller protocol. Every function here
///     fixes the full command, so that what goes out is a single, testable decision of the plugin, while the caller
///     asks only which command it wants.
/// </summary>
internal static class OpenSrsCommands
{
    public static OpenSrsCommand Lookup(OpenSrsDomainName domain) =>
        new(OpenSrsAction.Lookup, OpenSrsObject.Domain, OnDomain(domain));

    public static OpenSrsCommand Get(OpenSrsDomainName domain, OpenSrsGetType type) =>
        new(OpenSrsAction.Get, OpenSrsObject.Domain, OnDomain(domain).With("type", (OpenSrsValue)OpenSrsWireNames.For(type)));

    public static OpenSrsCommand Register(
        OpenSrsDomainName domain,
        int years,
        bool whoisPrivacy,
        bool autoRenew,
        IReadOnlyList<string> nameservers,
        OpenSrsAssoc contact,
        string username,
        string password
    )
    {
        // One contact fills the owner, admin and billing roles, and custom_tech_contact is false.
        // The custom_nameservers flag follows whether any name servers were given, so an empty
        // list sends the flag as false and no nameserver_list.
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("reg_type", "new")
            .With("reg_username", username)
            .With("reg_password", password)
            .With("period", Number(years))
            .With("handle", "process")
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("f_whois_privacy", OpenSrsScalar.Flag(whoisPrivacy))
            .With("custom_tech_contact", OpenSrsScalar.Flag(false))
            .With("custom_nameservers", OpenSrsScalar.Flag(nameservers.Count > 0))
            .With("contact_set", ContactSetOfAll(contact));
        if (nameservers.Count > 0)
        {
            // With ["ns1.example.com", "ns2.example.com"] this adds two entries with sort orders 1
            // and 2, in the given order.
            attributes = attributes.With("nameserver_list", NameserverArray(nameservers));
        }

        return new OpenSrsCommand(OpenSrsAction.SwRegister, OpenSrsObject.Domain, attributes);
    }

    public static OpenSrsCommand Transfer(
        OpenSrsDomainName domain,
        string authCode,
        bool whoisPrivacy,
        OpenSrsAssoc contact,
        string username,
        string password
    )
    {
        // A transfer uses the same SwRegister action as a registration and differs by reg_type
        // "transfer". The auth code goes as auth_info, no period is sent,
        // custom_transfer_nameservers is false so no name server list goes out, and change_contact
        // is true.
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("reg_type", "transfer")
            .With("reg_username", username)
            .With("reg_password", password)
            .With("auth_info", authCode)
            .With("handle", "process")
            .With("f_whois_privacy", OpenSrsScalar.Flag(whoisPrivacy))
            .With("custom_tech_contact", OpenSrsScalar.Flag(false))
            .With("custom_transfer_nameservers", OpenSrsScalar.Flag(false))
            .With("change_contact", OpenSrsScalar.Flag(true))
            .With("contact_set", ContactSetOfAll(contact));

        return new OpenSrsCommand(OpenSrsAction.SwRegister, OpenSrsObject.Domain, attributes);
    }

    public static OpenSrsCommand Renew(OpenSrsDomainName domain, int years, bool autoRenew, int currentExpirationYear)
    {
        // The current expiration year is sent next to the period, both as plain digits; for
        // example, years 2 becomes "2".
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("currentexpirationyear", Number(currentExpirationYear))
            .With("handle", "process")
            .With("period", Number(years));

        return new OpenSrsCommand(OpenSrsAction.Renew, OpenSrsObject.Domain, attributes);
    }

    public static OpenSrsCommand CheckTransfer(OpenSrsDomainName domain) =>
        new(OpenSrsAction.CheckTransfer, OpenSrsObject.Domain, OnDomain(domain).With("check_status", OpenSrsScalar.Flag(true)));

    /// <summary>
    /// Unlike the other commands this one targets the Transfer object, and it names the reseller in
    /// the attributes.
    /// </summary>
    public static OpenSrsCommand CancelTransfer(OpenSrsDomainName domain, string reseller) =>
        new(OpenSrsAction.CancelTransfer, OpenSrsObject.Transfer, OnDomain(domain).With("reseller", reseller));

    public static OpenSrsCommand SetLock(OpenSrsDomainName domain, bool locked) =>
        Modify(domain, OpenSrsModifyData.Status).With("lock_state", OpenSrsScalar.Flag(locked)).ToCommand();

    public static OpenSrsCommand SetExpireAction(OpenSrsDomainName domain, bool autoRenew, bool letExpire) =>
        Modify(domain, OpenSrsModifyData.ExpireAction)
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("let_expire", OpenSrsScalar.Flag(letExpire))
            .ToCommand();

    /// <summary>
    /// The privacy state is sent as the word "enable" or "disable", not as a 1/0 flag.
    /// </summary>
    public static OpenSrsCommand SetWhoisPrivacy(OpenSrsDomainName domain, bool enabled) =>
        Modify(domain, OpenSrsModifyData.WhoisPrivacyState).With("state", enabled ? "enable" : "disable").ToCommand();

    public static OpenSrsCommand SetContact(OpenSrsDomainName domain, OpenSrsAssoc contact)
    {
        // Only the owner is given in full; also_apply_to lists admin and billing as the further
        // roles for this contact, which ContactSetOfAll spells out instead for new orders.
        var alsoApply = new OpenSrsList([new OpenSrsScalar("admin"), new OpenSrsScalar("billing")]);
        OpenSrsAssoc contactSet = OpenSrsAssoc.Empty.With("owner", contact).With("also_apply_to", alsoApply);
        return Modify(domain, OpenSrsModifyData.ContactInfo).With("contact_set", contactSet).ToCommand();
    }

    public static OpenSrsCommand AssignNameservers(OpenSrsDomainName domain, IReadOnlyList<string> nameservers)
    {
        // Names go out as plain scalars in the caller's order, with no sort orders and no
        // normalization here.
        var hosts = new OpenSrsList(nameservers.Select(name => (OpenSrsValue)new OpenSrsScalar(name)).ToList());
        OpenSrsAssoc attributes = OnDomain(domain).With("op_type", "assign").With("assign_ns", hosts);
        return new OpenSrsCommand(OpenSrsAction.AdvancedUpdateNameservers, OpenSrsObject.Domain, attributes);
    }

    /// <summary>
    /// Balance needs no domain, so the command carries no attributes at all rather than an empty
    /// structure.
    /// </summary>
    public static OpenSrsCommand Balance() =>
        new(OpenSrsAction.GetBalance, OpenSrsObject.Domain, Attributes: null);

    public static OpenSrsCommand OrdersByDomain(OpenSrsDomainName domain) =>
        new(OpenSrsAction.GetOrdersByDomain, OpenSrsObject.Domain, OnDomain(domain));

    private static OpenSrsAssoc OnDomain(OpenSrsDomainName domain) => OpenSrsAssoc.Empty.With("domain", domain.Value);

    private static OpenSrsModification Modify(OpenSrsDomainName domain, OpenSrsModifyData data) =>
        new(OnDomain(domain).With("data", OpenSrsWireNames.For(data)).With("affect_domains", OpenSrsScalar.Flag(false)));

    /// <summary>
    /// The invariant culture keeps the text as plain digits with a leading '-' for negatives,
    /// whatever the host culture is.
    /// </summary>
    private static OpenSrsScalar Number(int number) => new(number.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    ///     The one contact stands for the owner, admin and billing roles alike.
    /// </summary>
    private static OpenSrsAssoc ContactSetOfAll(OpenSrsAssoc contact) =>
        OpenSrsAssoc.Empty.With("owner", contact).With("admin", contact).With("billing", contact);

    private static OpenSrsList NameserverArray(IReadOnlyList<string> nameservers)
    {
        var items = new List<OpenSrsValue>();
        for (int index = 0; index < nameservers.Count; index++)
        {
            // Sort orders start at 1: index 0 gets "1", index 1 gets "2".
            items.Add(OpenSrsAssoc.Empty.With("name", nameservers[index]).With("sortorder", Number(1 + index)));
        }

        return new OpenSrsList(items);
    }
}
