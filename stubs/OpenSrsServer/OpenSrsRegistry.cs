// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Assoc = System.Collections.Generic.Dictionary<string, object>;

namespace OpenSrsServer;

/// <summary>
/// The stand-in's registry, kept in memory: domains, orders, transfers and balances. Every answer is made
/// from that state and the command.
/// </summary>
public sealed partial class OpenSrsRegistry
{
    private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    private const string DayFormat = "yyyy-MM-dd";

    /// <summary>The TLDs served, each with whether its registry supports a registrar lock.</summary>
    private static readonly Dictionary<string, bool> Tlds = new() { ["com"] = true, ["net"] = true, ["org"] = true, ["io"] = false };

    /// <summary>The stand-in's own DNS hosts: a domain delegated to them has its zone served here.</summary>
    private static readonly string[] OwnDnsHosts = ["ns1.dns.opensrs-standin.test", "ns2.dns.opensrs-standin.test"];

    private static readonly string[] ContactFields = ["first_name", "last_name", "email", "phone", "address1", "city", "postal_code", "country"];
    private static readonly string[] ZoneTypes = ["A", "AAAA", "CNAME", "MX", "SRV", "TXT"];
    private static readonly string[] SuggestionPrefixes = ["my", "get", "the"];
    private static readonly string[] SuggestionSuffixes = ["online", "hq", "app"];

    /// <summary>
    /// All registry state lives in these in-memory collections under one lock, so it is lost when
    /// the object goes away. This is unlike the real OpenSRS service, whose accounts, domains and
    /// orders persist.
    /// </summary>
    private readonly object _gate = new();
    private readonly OpenSrsStandInSettings _settings;
    private readonly TimeProvider _time;
    private readonly Dictionary<string, OpenSrsStandInDomain> _domains = new(StringComparer.Ordinal);
    private readonly List<OpenSrsStandInOrder> _orders = [];
    private readonly List<OpenSrsStandInTransfer> _transfers = [];
    private readonly Dictionary<string, decimal> _balances = new(StringComparer.Ordinal);

    public OpenSrsRegistry(OpenSrsStandInSettings settings, TimeProvider time)
    {
        _settings = settings;
        _time = time;
    }

    /// <summary>Answers one command of an authenticated reseller.</summary>
    public OpenSrsStandInReply Handle(string reseller, string action, string target, Assoc attributes)
    {
        lock (_gate)
        {
            // A reseller's balance starts at the configured amount on its first command of any
            // kind. On the real service, the balance is the money deposited on the account.
            _balances.TryAdd(reseller, _settings.Balance);
            switch (action)
            {
                case "GET_BALANCE":
                    return OpenSrsStandInReply.Ok(new() { ["balance"] = _balances[reseller].ToString("0.00", CultureInfo.InvariantCulture) });
                case "GET_DOMAINS_BY_EXPIREDATE":
                    return ExpiringDomains(reseller, attributes);
                case "NAME_SUGGEST":
                    return Suggest(attributes);
                case "CANCEL_TRANSFER" when target != "TRANSFER":
                    return Bad("CANCEL_TRANSFER works on the TRANSFER object");
            }

            // Every other action names one domain, whose TLD must be served.
            string? name = DomainName(Text(attributes, "domain"));
            if (name is null) return Bad("The domain is no domain name");
            // Only com, net, org and io are served, and every other TLD gets 701, whereas the real
            // service sells many more TLDs.
            if (!Tlds.ContainsKey(name[(name.LastIndexOf('.') + 1)..]))
                return OpenSrsStandInReply.Fail(701, "This TLD is not served");
            _domains.TryGetValue(name, out var domain);
            var owned = domain?.Sponsor == reseller ? domain : null;

            return action switch
            {
                "LOOKUP" => domain is null
                    ? OpenSrsStandInReply.Ok(new() { ["status"] = "available" }, 210)
                    : OpenSrsStandInReply.Ok(new() { ["status"] = "taken" }, 211),
                "SW_REGISTER" => Text(attributes, "reg_type") switch
                {
                    "new" => Register(reseller, name, domain, attributes),
                    "transfer" => Transfer(reseller, name, domain, attributes),
                    _ => Bad("Unknown reg_type"),
                },
                "GET" => Get(owned, domain, attributes),
                "CHECK_TRANSFER" => CheckTransfer(reseller, name, domain),
                "CANCEL_TRANSFER" => CancelTransfer(reseller, name, attributes),
                "GET_ORDERS_BY_DOMAIN" => OpenSrsStandInReply.Ok(new()
                {
                    ["orders"] = _orders.Where(order => order.Reseller == reseller && order.Domain == name)
                        .Select(order => (object)new Assoc
                        {
                            ["id"] = Number(order.Id), ["type"] = order.Type, ["status"] = order.Status, ["domain"] = order.Domain,
                        }).ToList(),
                }),
                "RENEW" or "MODIFY" or "ADVANCED_UPDATE_NAMESERVERS" or "GET_DNS_ZONE" or "SET_DNS_ZONE" when owned is null =>
                    OpenSrsStandInReply.Fail(480, "The domain is not on this account"),
                "RENEW" => Renew(reseller, owned!, attributes),
                "MODIFY" => Modify(owned!, attributes),
                "ADVANCED_UPDATE_NAMESERVERS" => AssignNameservers(owned!, attributes),
                "GET_DNS_ZONE" => OpenSrsStandInReply.Ok(new()
                {
                    ["nameservers_ok"] = Flag(IsServedHere(owned!)),
                    ["records"] = owned!.Zone,
                }),
                "SET_DNS_ZONE" => SetZone(owned!, attributes),
                _ => Bad("Unknown action"),
            };
        }
    }

    private OpenSrsStandInReply Register(string reseller, string name, OpenSrsStandInDomain? domain, Assoc attributes)
    {
        if (!int.TryParse(Text(attributes, "period"), NumberStyles.None, CultureInfo.InvariantCulture, out int years) ||
            years is < 1 or > 10)
            return Bad("The period is not one to ten years");
        if (string.IsNullOrEmpty(Text(attributes, "reg_username")) || string.IsNullOrEmpty(Text(attributes, "reg_password")))
            return Bad("A profile username and password are required");
        if (ContactsOf(attributes, Text(attributes, "custom_tech_contact") == "1") is not { } contacts)
            return OpenSrsStandInReply.Fail(470, "A contact is not valid");
        if (domain is not null) return OpenSrsStandInReply.Fail(485, "The domain is already registered");
        if (!Charge(reseller, years)) return OpenSrsStandInReply.Fail(440, "The balance does not cover the order");

        var nameservers = Text(attributes, "custom_nameservers") == "1"
            ? List(attributes, "nameserver_list").OfType<Assoc>()
                .OrderBy(host => int.TryParse(Text(host, "sortorder"), out int order) ? order : int.MaxValue)
                .Select(host => Text(host, "name") ?? string.Empty).ToList()
            : [.. OwnDnsHosts];
        if (nameservers.Count == 0 || !nameservers.All(IsHostName)) return Bad("A name server is no host name");

        _domains[name] = new OpenSrsStandInDomain
        {
            Name = name,
            Sponsor = reseller,
            ExpiresAt = Now().AddYears(years),
            AutoRenew = Text(attributes, "auto_renew") == "1",
            Nameservers = nameservers,
            Contacts = contacts,
            WhoisPrivacy = Text(attributes, "f_whois_privacy") == "1",
            AuthCode = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8)),
        };
        var order = NewOrder(reseller, "new", name, "completed");
        return OpenSrsStandInReply.Ok(new() { ["id"] = Number(order.Id) });
    }

    private OpenSrsStandInReply Transfer(string reseller, string name, OpenSrsStandInDomain? domain, Assoc attributes)
    {
        if (domain is null || domain.Sponsor == reseller)
            return OpenSrsStandInReply.Fail(487, "The domain is not held by another reseller");
        if (_transfers.Any(transfer => transfer.Reseller == reseller && transfer.Domain == name && transfer.Status == "pending_owner"))
            return OpenSrsStandInReply.Fail(485, "A transfer of this domain is already pending");
        if (domain.Locked) return OpenSrsStandInReply.Fail(552, "The domain is locked");
        if (Text(attributes, "auth_info") != domain.AuthCode) return OpenSrsStandInReply.Fail(487, "The auth code does not match");
        if (ContactsOf(attributes, Text(attributes, "custom_tech_contact") == "1") is null)
            return OpenSrsStandInReply.Fail(470, "A contact is not valid");
        if (!Charge(reseller, 1)) return OpenSrsStandInReply.Fail(440, "The balance does not cover the order");

        var order = NewOrder(reseller, "transfer", name, "pending");
        // The transfer stays pending_owner until it is cancelled. Nothing here completes it or
        // moves the domain to the new sponsor, whereas on the real service an approved transfer
        // completes.
        _transfers.Add(new OpenSrsStandInTransfer { Reseller = reseller, Domain = name, Order = order, Status = "pending_owner" });
        return OpenSrsStandInReply.Ok(new() { ["id"] = Number(order.Id) });
    }

    private OpenSrsStandInReply Renew(string reseller, OpenSrsStandInDomain domain, Assoc attributes)
    {
        if (!int.TryParse(Text(attributes, "period"), NumberStyles.None, CultureInfo.InvariantCulture, out int years) ||
            years is < 1 or > 10)
            return Bad("The period is not one to ten years");
        if (Text(attributes, "currentexpirationyear") != domain.ExpiresAt.Year.ToString(CultureInfo.InvariantCulture))
            return OpenSrsStandInReply.Fail(555, "The domain was already renewed for this year");
        var renewed = domain.ExpiresAt.AddYears(years);
        if (renewed > Now().AddYears(10)) return Bad("The domain would expire more than ten years ahead");
        if (!Charge(reseller, years)) return OpenSrsStandInReply.Fail(440, "The balance does not cover the order");

        domain.ExpiresAt = renewed;
        domain.AutoRenew = Text(attributes, "auto_renew") == "1";
        return OpenSrsStandInReply.Ok(new()
        {
            ["registration expiration date"] = renewed.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
        });
    }

    private static OpenSrsStandInReply Get(OpenSrsStandInDomain? owned, OpenSrsStandInDomain? domain, Assoc attributes)
    {
        if (domain is null) return OpenSrsStandInReply.Fail(480, "The domain is not registered");
        string? type = Text(attributes, "type");
        if (type == "all_info" && owned is null) return OpenSrsStandInReply.Ok(new() { ["sponsoring_rsp"] = "0" });
        if (owned is null) return OpenSrsStandInReply.Fail(480, "The domain is not on this account");

        return type switch
        {
            "all_info" => OpenSrsStandInReply.Ok(new()
            {
                ["sponsoring_rsp"] = "1",
                ["expiredate"] = owned.ExpiresAt.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                ["auto_renew"] = Flag(owned.AutoRenew),
                ["let_expire"] = Flag(owned.LetExpire),
                ["nameserver_list"] = owned.Nameservers
                    .Select((host, i) => (object)new Assoc { ["name"] = host, ["sort_order"] = Number(i + 1) }).ToList(),
                ["contact_set"] = owned.Contacts,
            }),
            "domain_auth_info" => OpenSrsStandInReply.Ok(new() { ["domain_auth_info"] = owned.AuthCode }),
            "status" => OpenSrsStandInReply.Ok(new()
            {
                ["lock_state"] = Flag(owned.Locked),
                ["can_modify"] = "1",
                ["domain_supports"] = Flag(SupportsLock(owned.Name)),
            }),
            "whois_privacy_state" => OpenSrsStandInReply.Ok(new() { ["state"] = owned.WhoisPrivacy ? "enabled" : "disabled" }),
            _ => Bad("Unknown type"),
        };
    }

    private static OpenSrsStandInReply Modify(OpenSrsStandInDomain domain, Assoc attributes)
    {
        switch (Text(attributes, "data"))
        {
            case "status" when SupportsLock(domain.Name) && ReadFlag(Text(attributes, "lock_state")) is { } locked:
                domain.Locked = locked;
                return OpenSrsStandInReply.Ok([]);
            case "expire_action" when ReadFlag(Text(attributes, "auto_renew")) is { } autoRenew &&
                                      ReadFlag(Text(attributes, "let_expire")) is { } letExpire:
                domain.AutoRenew = autoRenew;
                domain.LetExpire = letExpire;
                return OpenSrsStandInReply.Ok([]);
            case "whois_privacy_state" when Text(attributes, "state") is "enable" or "disable":
                domain.WhoisPrivacy = Text(attributes, "state") == "enable";
                return OpenSrsStandInReply.Ok([]);
            case "contact_info":
                var contacts = ContactsOf(attributes, Sub(attributes, "contact_set")?.ContainsKey("tech") == true);
                if (contacts is not null)
                {
                    if (!contacts.ContainsKey("tech") && domain.Contacts.TryGetValue("tech", out var tech)) contacts["tech"] = tech;
                    domain.Contacts = contacts;
                }

                return OpenSrsStandInReply.Ok(new()
                {
                    ["details"] = new Assoc { [domain.Name] = new Assoc { ["response_code"] = contacts is null ? "470" : "200" } },
                });
            default:
                return Bad("The change cannot be made");
        }
    }

    private static OpenSrsStandInReply AssignNameservers(OpenSrsStandInDomain domain, Assoc attributes)
    {
        var hosts = List(attributes, "assign_ns").OfType<string>().Select(host => host.Trim().ToLowerInvariant()).ToList();
        if (Text(attributes, "op_type") != "assign" || hosts.Count == 0 || hosts.Count != List(attributes, "assign_ns").Count ||
            !hosts.All(IsHostName))
            return Bad("The name servers are not host names");
        domain.Nameservers = hosts;
        return OpenSrsStandInReply.Ok([]);
    }

    private OpenSrsStandInReply CheckTransfer(string reseller, string name, OpenSrsStandInDomain? domain)
    {
        var latest = _transfers.LastOrDefault(transfer => transfer.Reseller == reseller && transfer.Domain == name);
        string? reason = domain is null ? "The domain is not registered"
            : domain.Sponsor == reseller ? "The domain is already on this account"
            : domain.Locked ? "The domain is locked"
            : null;
        var reply = new Assoc
        {
            ["status"] = latest?.Status ?? "undef",
            ["transferrable"] = Flag(reason is null),
            ["noservice"] = "0",
        };
        if (reason is not null) reply["reason"] = reason;
        return OpenSrsStandInReply.Ok(reply);
    }

    private OpenSrsStandInReply CancelTransfer(string reseller, string name, Assoc attributes)
    {
        var pending = _transfers.LastOrDefault(transfer =>
            transfer.Reseller == reseller && transfer.Domain == name && transfer.Status == "pending_owner");
        if (pending is null || Text(attributes, "reseller") != reseller) return Bad("No pending transfer of this reseller");
        pending.Status = "cancelled";
        pending.Order.Status = "cancelled";
        return OpenSrsStandInReply.Ok([]);
    }

    private static OpenSrsStandInReply SetZone(OpenSrsStandInDomain domain, Assoc attributes)
    {
        if (!IsServedHere(domain)) return Bad("The zone is not served by this DNS");
        if (Sub(attributes, "records") is not { } records ||
            !records.All(pair => ZoneTypes.Contains(pair.Key) && pair.Value is List<object> items &&
                                 items.All(item => item is Assoc record && IsRecord(pair.Key, record))))
            return Bad("A record is not valid");
        domain.Zone = records;
        return OpenSrsStandInReply.Ok([]);
    }

    private OpenSrsStandInReply ExpiringDomains(string reseller, Assoc attributes)
    {
        if (!DateTime.TryParseExact(Text(attributes, "exp_from"), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var from) ||
            !DateTime.TryParseExact(Text(attributes, "exp_to"), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
            return Bad("The range is not two days");
        int page = int.TryParse(Text(attributes, "page"), NumberStyles.None, CultureInfo.InvariantCulture, out int asked) && asked > 0 ? asked : 1;

        var expiring = _domains.Values
            .Where(domain => domain.Sponsor == reseller && domain.ExpiresAt.Date >= from && domain.ExpiresAt.Date <= to)
            .OrderBy(domain => domain.ExpiresAt).ThenBy(domain => domain.Name, StringComparer.Ordinal)
            .ToList();
        var shown = expiring.Skip((page - 1) * _settings.PageSize).Take(_settings.PageSize).ToList();
        return OpenSrsStandInReply.Ok(new()
        {
            ["exp_domains"] = shown.Select(domain => (object)new Assoc
            {
                ["name"] = domain.Name,
                ["expiredate"] = domain.ExpiresAt.ToString(DayFormat, CultureInfo.InvariantCulture),
            }).ToList(),
            ["remainder"] = Flag(expiring.Count > page * _settings.PageSize),
        });
    }

    /// <summary>
    /// Suggestions are built from the search word with fixed prefixes and suffixes over the served
    /// TLDs, and a name is marked taken only where this registry holds it. This is unlike the real
    /// NAME_SUGGEST, which draws on a suggestion service and the registries.
    /// </summary>
    private OpenSrsStandInReply Suggest(Assoc attributes)
    {
        string word = new((Text(attributes, "searchstring") ?? string.Empty).ToLowerInvariant().Where(char.IsAsciiLetterOrDigit).Take(50).ToArray());
        if (word.Length == 0) return Bad("The search string holds no letters or digits");
        var asked = List(attributes, "tlds").OfType<string>().Select(tld => tld.TrimStart('.').ToLowerInvariant()).ToList();
        var tlds = Tlds.Keys.Where(tld => asked.Count == 0 || asked.Contains(tld)).ToList();
        int maximum = int.TryParse(Text(Sub(Sub(attributes, "service_override"), "suggestion"), "maximum"), out int max) ? max : 20;

        var labels = new[] { word }
            .Concat(SuggestionPrefixes.Select(prefix => prefix + word))
            .Concat(SuggestionSuffixes.Select(suffix => word + suffix));
        var items = labels.SelectMany(label => tlds.Select(tld => label + "." + tld)).Take(maximum)
            .Select(name => (object)new Assoc { ["domain"] = name, ["status"] = _domains.ContainsKey(name) ? "taken" : "available" })
            .ToList();
        return OpenSrsStandInReply.Ok(new() { ["suggestion"] = new Assoc { ["items"] = items } });
    }

    /// <summary>
    /// Every TLD costs the same configured price per year, and a transfer is charged one year. Real
    /// OpenSRS prices differ from TLD to TLD.
    /// </summary>
    private bool Charge(string reseller, int years)
    {
        decimal cost = _settings.PricePerYear * years;
        if (_balances[reseller] < cost) return false;
        _balances[reseller] -= cost;
        return true;
    }

    private OpenSrsStandInOrder NewOrder(string reseller, string type, string name, string status)
    {
        var order = new OpenSrsStandInOrder { Id = _orders.Count + 1, Reseller = reseller, Type = type, Domain = name, Status = status };
        _orders.Add(order);
        return order;
    }

    private DateTime Now() => _time.GetUtcNow().UtcDateTime;

    /// <summary>The contact set's roles, each valid, or null: owner, admin and billing, and tech where asked.</summary>
    private static Assoc? ContactsOf(Assoc attributes, bool withTech)
    {
        var set = Sub(attributes, "contact_set");
        string[] roles = withTech ? ["owner", "admin", "billing", "tech"] : ["owner", "admin", "billing"];
        if (set is null || !roles.All(role => Sub(set, role) is { } contact && IsContact(contact))) return null;
        return roles.ToDictionary(role => role, role => (object)new Assoc(Sub(set, role)!));
    }

    private static bool IsContact(Assoc contact) =>
        ContactFields.All(field => !string.IsNullOrWhiteSpace(Text(contact, field))) &&
        Text(contact, "email")!.Count(character => character == '@') == 1 &&
        PhoneForm().IsMatch(Text(contact, "phone")!) &&
        CountryForm().IsMatch(Text(contact, "country")!);

    private static bool IsRecord(string type, Assoc record) => type switch
    {
        "A" => IPAddress.TryParse(Text(record, "ip_address"), out var v4) && v4.AddressFamily == AddressFamily.InterNetwork,
        "AAAA" => IPAddress.TryParse(Text(record, "ipv6_address"), out var v6) && v6.AddressFamily == AddressFamily.InterNetworkV6,
        "CNAME" => IsHostName(Text(record, "hostname")),
        "MX" => IsHostName(Text(record, "hostname")) && IsNumber(Text(record, "priority")),
        "SRV" => IsHostName(Text(record, "hostname")) && IsNumber(Text(record, "priority")) &&
                 IsNumber(Text(record, "weight")) && IsNumber(Text(record, "port")),
        _ => Text(record, "text") is { Length: > 0 },
    };

    private static bool IsServedHere(OpenSrsStandInDomain domain) =>
        domain.Nameservers.Order(StringComparer.Ordinal).SequenceEqual(OwnDnsHosts);

    private static bool SupportsLock(string name) => Tlds[name[(name.LastIndexOf('.') + 1)..]];

    private static string? DomainName(string? text) =>
        text?.Trim().ToLowerInvariant() is { } name && IsHostName(name) ? name : null;

    private static bool IsHostName(string? text) => text is not null && HostForm().IsMatch(text);

    private static bool IsNumber(string? text) => ushort.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out _);

    private static bool? ReadFlag(string? text) => text switch { "1" => true, "0" => false, _ => null };

    private static OpenSrsStandInReply Bad(string text) => OpenSrsStandInReply.Fail(465, text);

    private static string Flag(bool on) => on ? "1" : "0";

    private static string Number(int number) => number.ToString(CultureInfo.InvariantCulture);

    private static string? Text(Assoc? assoc, string key) => assoc?.GetValueOrDefault(key) as string;

    private static Assoc? Sub(Assoc? assoc, string key) => assoc?.GetValueOrDefault(key) as Assoc;

    private static List<object> List(Assoc assoc, string key) => assoc.GetValueOrDefault(key) as List<object> ?? [];

    [GeneratedRegex(@"^(?=.{1,253}$)([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$")]
    private static partial Regex HostForm();

    [GeneratedRegex(@"^\+[0-9]{1,3}\.[0-9]{4,14}$")]
    private static partial Regex PhoneForm();

    [GeneratedRegex("^[A-Z]{2}$")]
    private static partial Regex CountryForm();
}
