/*
 * Holds, as string constants, the exact attribute keys, envelope field names, flag values and DNS
 * record class names that appear in XCP commands and replies, grouped by where they occur. Each
 * constant is its own literal, so several share a value (NameserverName and ListedName are both
 * "name", ExpireDate and ListedExpireDate both "expiredate"), and editing one leaves the others
 * unchanged. Because these are const fields, C# copies each value into every place that uses it at
 * compile time.
 */
namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>Centralised XCP attribute and structural names so no registry key is repeated as a magic string.</summary>
internal static class OpenSrsKeys
{
    // Envelope protocol, carried as the `protocol` header attribute.
    public const string Protocol = "protocol";
    /// <summary>
    /// This value goes under the Protocol header attribute and names the protocol itself.
    /// </summary>
    public const string ProtocolName = "XCP";

    // Command envelope fields.
    public const string Action = "action";
    /// <summary>
    /// The wire key is "object"; the constant is named TargetObject, and only the string value is
    /// sent.
    /// </summary>
    public const string TargetObject = "object";
    public const string Attributes = "attributes";

    // Reply envelope fields.
    public const string IsSuccess = "is_success";
    public const string ResponseCode = "response_code";

    // Shared flag values for boolean-valued attributes and replies.
    public const string FlagOn = "1";
    public const string FlagOff = "0";

    // Well-known attribute keys.
    public const string Domain = "domain";
    public const string Type = "type";
    public const string Data = "data";
    public const string RegType = "reg_type";
    /// <summary>
    /// RegTypeNew and RegTypeTransfer are the two reg_type values defined here.
    /// </summary>
    public const string RegTypeNew = "new";
    public const string RegTypeTransfer = "transfer";
    public const string RegUsername = "reg_username";
    public const string RegPassword = "reg_password";
    public const string Period = "period";
    public const string Handle = "handle";
    /// <summary>
    /// HandleProcess is the only value defined here for the handle key.
    /// </summary>
    public const string HandleProcess = "process";
    public const string AutoRenew = "auto_renew";
    public const string LetExpire = "let_expire";
    public const string WhoisPrivacyFlag = "f_whois_privacy";
    public const string CustomNameservers = "custom_nameservers";
    public const string CustomTechContact = "custom_tech_contact";
    public const string CustomTransferNameservers = "custom_transfer_nameservers";
    public const string ChangeContact = "change_contact";
    public const string AuthInfo = "auth_info";
    public const string ContactSet = "contact_set";
    /// <summary>
    /// The four contact role keys defined for a contact set.
    /// </summary>
    public const string ContactOwner = "owner";
    public const string ContactAdmin = "admin";
    public const string ContactBilling = "billing";
    public const string ContactTech = "tech";
    public const string FirstName = "first_name";
    public const string LastName = "last_name";
    public const string OrganizationName = "org_name";
    public const string Address1 = "address1";
    public const string Address2 = "address2";
    public const string Address3 = "address3";
    public const string City = "city";
    public const string State = "state";
    public const string PostalCode = "postal_code";
    public const string Country = "country";
    public const string Phone = "phone";
    public const string Email = "email";
    public const string NameserverList = "nameserver_list";
    /// <summary>
    /// This has the same value as ListedName below; the two are separate constants.
    /// </summary>
    public const string NameserverName = "name";
    /// <summary>
    /// The request spelling "sortorder" and the reply spelling "sort_order" are different strings,
    /// so each must stay with its own side of the exchange.
    /// </summary>
    public const string NameserverSortOrder = "sortorder";
    public const string NameserverSortOrderReply = "sort_order";
    public const string CurrentExpirationYear = "currentexpirationyear";
    public const string AffectDomains = "affect_domains";
    public const string LockState = "lock_state";
    public const string OperationType = "op_type";
    /// <summary>
    /// OperationAssign is the only op_type value defined here.
    /// </summary>
    public const string OperationAssign = "assign";
    public const string AssignNameservers = "assign_ns";
    public const string CheckStatus = "check_status";
    public const string Reseller = "reseller";
    public const string SponsoringReseller = "sponsoring_rsp";
    /// <summary>
    /// This has the same value as ListedExpireDate; changing one does not change the other.
    /// </summary>
    public const string ExpireDate = "expiredate";

    // Shared reply and listing keys.
    public const string DomainAuthInfo = "domain_auth_info";
    public const string DomainSupports = "domain_supports";
    public const string CanModify = "can_modify";
    public const string Status = "status";
    public const string Reason = "reason";
    /// <summary>
    /// The value is spelled with a double r. That string is what is matched, whatever the constant
    /// is named.
    /// </summary>
    public const string Transferable = "transferrable";
    public const string NoService = "noservice";
    public const string ForcedPending = "forced_pending";
    public const string AsyncReason = "async_reason";
    public const string Orders = "orders";
    /// <summary>
    /// Unlike the other keys, which join words with underscores, this one contains spaces, so it
    /// must be matched exactly as written.
    /// </summary>
    public const string RegistrationExpirationDate = "registration expiration date";
    public const string Details = "details";
    public const string Records = "records";
    public const string NameserversOk = "nameservers_ok";

    // Subdomain-scoped DNS record attribute names.
    public const string Subdomain = "subdomain";
    public const string IpAddress = "ip_address";
    public const string Ipv6Address = "ipv6_address";
    public const string Hostname = "hostname";
    public const string Text = "text";
    public const string Priority = "priority";
    public const string Weight = "weight";
    public const string Port = "port";

    // DNS record classes.
    public const string RecordA = "A";
    public const string RecordAaaa = "AAAA";
    public const string RecordCname = "CNAME";
    public const string RecordMx = "MX";
    public const string RecordSrv = "SRV";
    public const string RecordTxt = "TXT";

    // Date-range and pagination attributes for the expiring-domain listing.
    public const string ExpireFrom = "exp_from";
    public const string ExpireTo = "exp_to";
    /// <summary>
    /// Page selects which page to return, and PageLimit sets how many entries each page holds.
    /// </summary>
    public const string Page = "page";
    public const string PageLimit = "limit";
    public const string ExpiringDomains = "exp_domains";
    /// <summary>
    /// These repeat the values of NameserverName and ExpireDate as separate constants for the
    /// expiring-domain listing.
    /// </summary>
    public const string ListedName = "name";
    public const string ListedExpireDate = "expiredate";
    public const string Remainder = "remainder";

    // Name-suggest search parameters and reply containers.
    public const string SearchString = "searchstring";
    public const string Services = "services";
    public const string ServiceSuggestion = "suggestion";
    public const string Tlds = "tlds";
    public const string ServiceOverride = "service_override";
    public const string Maximum = "maximum";
    public const string Items = "items";
}
