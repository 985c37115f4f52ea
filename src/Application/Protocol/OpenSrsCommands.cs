/*
 * Builds every request the plugin sends as a plain value, with nothing sent here. Each factory
 * starts from an assoc holding the domain (OnDomain) or from OpenSrsAssoc.Empty, adds fields
 * through With, and wraps the result with an action and a target object. Because With copies the
 * dictionary and sets the key by indexer, the shared Empty is never changed, and a repeated key
 * would overwrite rather than fail. Changes to existing registration data go through Modify, which
 * yields an OpenSrsModification whose own With and ToCommand finish the command. Numbers and days
 * are written with the invariant culture, so the wire text does not depend on the server's locale.
 */
using System.Globalization;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// The requests, each with its keys spelled in one place. The domain is always an attribute and never the object.
internal static class OpenSrsCommands
{
    public static OpenSrsCommand Lookup(OpenSrsDomainName domain)
    {
        // Only the domain field travels, so the answer depends on nothing but the name.
        return new OpenSrsCommand(OpenSrsAction.Lookup, OpenSrsObject.Domain, OnDomain(domain));
    }

    // Which registration data to read, chosen by the caller.
    public static OpenSrsCommand Get(OpenSrsDomainName domain, OpenSrsGetType type)
    {
        // The enum value is written as its wire name through OpenSrsWireNames.For, not as its C#
        // name or number.
        return new OpenSrsCommand(OpenSrsAction.Get, OpenSrsObject.Domain, OnDomain(domain).With("type", OpenSrsWireNames.For(type)));
    }

    // reg_type=new, handled as process. The tech block travels only when the contact set has one, and custom_tech_contact says so.
    public static OpenSrsCommand Register(OpenSrsDomainName domain, int years, bool whoisPrivacy, bool autoRenew,
        IReadOnlyList<string> nameservers, OpenSrsContactSet contacts, string username, string password)
    {
        // custom_tech_contact is derived from the same contacts.Tech test that ContactSetOf uses,
        // so the flag and the presence of the tech block always agree.
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("reg_type", "new")
            .With("reg_username", username)
            .With("reg_password", password)
            .With("period", Number(years))
            .With("handle", "process")
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("f_whois_privacy", OpenSrsScalar.Flag(whoisPrivacy))
            .With("custom_tech_contact", OpenSrsScalar.Flag(contacts.Tech != null))
            .With("custom_nameservers", OpenSrsScalar.Flag(nameservers.Count > 0))
            .With("contact_set", ContactSetOf(contacts));

        // This test must stay in step with the custom_nameservers flag above; with an empty list
        // the flag is false and no nameserver_list is added.
        if (nameservers.Count > 0)
        {
            attributes = attributes.With("nameserver_list", NameserverArray(nameservers));
        }

        // Registration and transfer share the SwRegister action; only reg_type and their other
        // fields tell them apart.
        return new OpenSrsCommand(OpenSrsAction.SwRegister, OpenSrsObject.Domain, attributes);
    }

    // reg_type=transfer, handled as process, with the auth code, the nameservers left as they are and a contact change requested.
    public static OpenSrsCommand Transfer(OpenSrsDomainName domain, string authCode, bool whoisPrivacy,
        OpenSrsContactSet contacts, string username, string password)
    {
        // Unlike Register, no period and no nameserver list are sent; custom_transfer_nameservers
        // is always false here.
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("reg_type", "transfer")
            .With("reg_username", username)
            .With("reg_password", password)
            .With("auth_info", authCode)
            .With("handle", "process")
            .With("f_whois_privacy", OpenSrsScalar.Flag(whoisPrivacy))
            .With("custom_tech_contact", OpenSrsScalar.Flag(contacts.Tech != null))
            .With("custom_transfer_nameservers", OpenSrsScalar.Flag(false))
            .With("change_contact", OpenSrsScalar.Flag(true))
            .With("contact_set", ContactSetOf(contacts));

        return new OpenSrsCommand(OpenSrsAction.SwRegister, OpenSrsObject.Domain, attributes);
    }

    // A renewal names the current expiration year it applies to.
    public static OpenSrsCommand Renew(OpenSrsDomainName domain, int years, bool autoRenew, int currentExpirationYear)
    {
        // currentexpirationyear is written as plain integer text, just as the caller gave it, with
        // no check against the domain's data.
        OpenSrsAssoc attributes = OnDomain(domain)
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("currentexpirationyear", Number(currentExpirationYear))
            .With("handle", "process")
            .With("period", Number(years));

        return new OpenSrsCommand(OpenSrsAction.Renew, OpenSrsObject.Domain, attributes);
    }

    public static OpenSrsCommand CheckTransfer(OpenSrsDomainName domain)
    {
        // check_status is always set to true; the command carries nothing besides it and the
        // domain.
        return new OpenSrsCommand(OpenSrsAction.CheckTransfer, OpenSrsObject.Domain, OnDomain(domain).With("check_status", OpenSrsScalar.Flag(true)));
    }

    public static OpenSrsCommand CancelTransfer(OpenSrsDomainName domain, string reseller)
    {
        // The only factory here whose target object is Transfer rather than Domain; the reseller
        // text is sent unchanged.
        return new OpenSrsCommand(OpenSrsAction.CancelTransfer, OpenSrsObject.Transfer, OnDomain(domain).With("reseller", reseller));
    }

    // lock_state on the status data, affect_domains 0.
    public static OpenSrsCommand SetLock(OpenSrsDomainName domain, bool locked)
    {
        // The domain, data and affect_domains fields come from Modify; only lock_state is added
        // here.
        return Modify(domain, OpenSrsModifyData.Status).With("lock_state", OpenSrsScalar.Flag(locked)).ToCommand();
    }

    // auto_renew and let_expire are always sent together.
    public static OpenSrsCommand SetExpireAction(OpenSrsDomainName domain, bool autoRenew, bool letExpire)
    {
        return Modify(domain, OpenSrsModifyData.ExpireAction)
            .With("auto_renew", OpenSrsScalar.Flag(autoRenew))
            .With("let_expire", OpenSrsScalar.Flag(letExpire))
            .ToCommand();
    }

    // state=enable|disable.
    public static OpenSrsCommand SetWhoisPrivacy(OpenSrsDomainName domain, bool enabled)
    {
        // The flag is sent as one of two words, not through OpenSrsScalar.Flag.
        return Modify(domain, OpenSrsModifyData.WhoisPrivacyState)
            .With("state", enabled ? "enable" : "disable")
            .ToCommand();
    }

    // The whole contact set, since a modify of it re-sends every role rather than the one changed.
    public static OpenSrsCommand SetContact(OpenSrsDomainName domain, OpenSrsContactSet contacts)
    {
        return Modify(domain, OpenSrsModifyData.ContactInfo).With("contact_set", ContactSetOf(contacts)).ToCommand();
    }

    // op_type=assign replaces the whole set.
    public static OpenSrsCommand AssignNameservers(OpenSrsDomainName domain, IReadOnlyList<string> nameservers)
    {
        // Unlike NameserverArray in Register, each entry is a bare name scalar with no sortorder;
        // the list keeps the caller's order.
        var list = new OpenSrsList(nameservers.Select(name => new OpenSrsScalar(name)).ToList());

        OpenSrsAssoc attributes = OnDomain(domain)
            .With("op_type", "assign")
            .With("assign_ns", list);

        return new OpenSrsCommand(OpenSrsAction.AdvancedUpdateNameservers, OpenSrsObject.Domain, attributes);
    }

    // No attributes at all.
    public static OpenSrsCommand Balance()
    {
        // Attributes is null rather than OpenSrsAssoc.Empty, so not even a domain field is
        // written.
        return new OpenSrsCommand(OpenSrsAction.GetBalance, OpenSrsObject.Domain, null);
    }

    // What the account has recorded against one name.
    public static OpenSrsCommand OrdersByDomain(OpenSrsDomainName domain)
    {
        return new OpenSrsCommand(OpenSrsAction.GetOrdersByDomain, OpenSrsObject.Domain, OnDomain(domain));
    }

    // A zone is read and written whole.
    public static OpenSrsCommand GetDnsZone(OpenSrsDomainName domain)
    {
        return new OpenSrsCommand(OpenSrsAction.GetDnsZone, OpenSrsObject.Domain, OnDomain(domain));
    }

    public static OpenSrsCommand SetDnsZone(OpenSrsDomainName domain, OpenSrsAssoc records)
    {
        // The caller builds the whole records assoc; it is placed under records unchanged.
        return new OpenSrsCommand(OpenSrsAction.SetDnsZone, OpenSrsObject.Domain, OnDomain(domain).With("records", records));
    }

    // By expiry rather than by creation; exp_to is sent as given.
    public static OpenSrsCommand ExpiringDomains(DateOnly from, DateOnly to, int page)
    {
        // No domain field is present, and page is not range-checked here.
        OpenSrsAssoc attributes = OpenSrsAssoc.Empty
            .With("exp_from", Day(from))
            .With("exp_to", Day(to))
            .With("page", Number(page));

        return new OpenSrsCommand(OpenSrsAction.GetDomainsByExpireDate, OpenSrsObject.Domain, attributes);
    }

    // Name suggestions for a query across the given TLDs, capped at a maximum.
    public static OpenSrsCommand NameSuggest(string query, IReadOnlyList<string> tlds, int maximum)
    {
        var services = new OpenSrsList([new OpenSrsScalar("suggestion")]);
        // Each TLD gets a leading dot, so "com" is sent as ".com".
        var tldItems = new OpenSrsList(tlds.Select(tld => new OpenSrsScalar("." + tld)).ToList());
        // The maximum ends up nested as service_override, then suggestion, then maximum.
        OpenSrsAssoc suggestion = OpenSrsAssoc.Empty.With("maximum", Number(maximum));

        OpenSrsAssoc attributes = OpenSrsAssoc.Empty
            .With("searchstring", query)
            .With("services", services)
            .With("tlds", tldItems)
            .With("service_override", OpenSrsAssoc.Empty.With("suggestion", suggestion));

        return new OpenSrsCommand(OpenSrsAction.NameSuggest, OpenSrsObject.Domain, attributes);
    }

    private static OpenSrsAssoc OnDomain(OpenSrsDomainName domain)
    {
        // Every domain-based command starts from this single-field assoc.
        return OpenSrsAssoc.Empty.With("domain", domain.Value);
    }

    // The attributes every modification carries: which data it changes, and affect_domains 0.
    private static OpenSrsModification Modify(OpenSrsDomainName domain, OpenSrsModifyData data)
    {
        // affect_domains is always false, so each modification names only this one domain.
        return new OpenSrsModification(OnDomain(domain).With("data", OpenSrsWireNames.For(data)).With("affect_domains", OpenSrsScalar.Flag(false)));
    }

    private static OpenSrsScalar Number(int number)
    {
        // The invariant culture fixes the digits and the minus sign, so -5 is always written "-5".
        return new OpenSrsScalar(number.ToString(CultureInfo.InvariantCulture));
    }

    private static OpenSrsScalar Day(DateOnly day)
    {
        // Four-digit year, two-digit month and two-digit day joined by hyphens, whatever the
        // server's culture.
        return new OpenSrsScalar(day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    private static OpenSrsAssoc ContactSetOf(OpenSrsContactSet contacts)
    {
        OpenSrsAssoc set = OpenSrsAssoc.Empty
            .With("owner", contacts.Owner)
            .With("admin", contacts.Admin)
            .With("billing", contacts.Billing);

        // owner, admin and billing are always present; tech is added only when the set has one.
        return contacts.Tech is { } tech
            ? set.With("tech", tech)
            : set;
    }

    private static OpenSrsList NameserverArray(IReadOnlyList<string> nameservers)
    {
        var items = new List<OpenSrsValue>();

        // Sort orders count up from OpenSrsLimits.FirstSortOrder in list order, so three
        // nameservers get FirstSortOrder, FirstSortOrder + 1 and FirstSortOrder + 2.
        for (int i = 0; i < nameservers.Count; i++)
        {
            items.Add(OpenSrsAssoc.Empty
                .With("name", nameservers[i])
                .With("sortorder", Number(i + OpenSrsLimits.FirstSortOrder)));
        }

        return new OpenSrsList(items);
    }
}
