/*
 * Translates the plugin's enum values for actions, target objects, GET data kinds and MODIFY data
 * kinds into the exact strings the registry expects. Each overload is a stateless switch, so calls
 * share nothing and need no particular order. Any value without its own arm, such as a cast
 * integer or an enum member not listed, throws ArgumentOutOfRangeException rather than producing
 * an unknown name.
 */
using System;

using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// The protocol facts behind how the registry names the actions, objects and
/// kinds of data a command is built from.
/// Mapping the plugin's own terms here keeps the query and lifecycle
/// classes free of the registry's spelling.
/// </summary>
internal static class OpenSrsWireNames
{
    /// <summary>
    /// Action names come out upper-case with underscores, so OpenSrsAction.GetBalance becomes
    /// "GET_BALANCE".
    /// </summary>
    public static string For(OpenSrsAction action)
    {
        return action switch
        {
            OpenSrsAction.Lookup => "LOOKUP",
            OpenSrsAction.SwRegister => "SW_REGISTER",
            OpenSrsAction.Renew => "RENEW",
            OpenSrsAction.Get => "GET",
            OpenSrsAction.Modify => "MODIFY",
            OpenSrsAction.CheckTransfer => "CHECK_TRANSFER",
            OpenSrsAction.CancelTransfer => "CANCEL_TRANSFER",
            OpenSrsAction.GetBalance => "GET_BALANCE",
            OpenSrsAction.AdvancedUpdateNameservers => "ADVANCED_UPDATE_NAMESERVERS",
            OpenSrsAction.GetOrdersByDomain => "GET_ORDERS_BY_DOMAIN",
            OpenSrsAction.GetDnsZone => "GET_DNS_ZONE",
            OpenSrsAction.SetDnsZone => "SET_DNS_ZONE",
            OpenSrsAction.GetDomainsByExpireDate => "GET_DOMAINS_BY_EXPIREDATE",
            OpenSrsAction.NameSuggest => "NAME_SUGGEST",
            _ => throw new ArgumentOutOfRangeException(
                nameof(action),
                action,
                "Not a command of the plugin.")
        };
    }

    /// <summary>
    /// Only two objects are mapped, and any other OpenSrsObject value throws.
    /// </summary>
    public static string For(OpenSrsObject target)
    {
        return target switch
        {
            OpenSrsObject.Domain => "DOMAIN",
            OpenSrsObject.Transfer => "TRANSFER",
            _ => throw new ArgumentOutOfRangeException(
                nameof(target),
                target,
                "Not an object of the plugin.")
        };
    }

    /// <summary>
    /// GET kinds use lower-case spellings. Status and WhoisPrivacyState have the same spellings as
    /// the MODIFY kinds below, even though the two enums are separate.
    /// </summary>
    public static string For(OpenSrsGetType type)
    {
        return type switch
        {
            OpenSrsGetType.AllInfo => "all_info",
            OpenSrsGetType.DomainAuthInfo => "domain_auth_info",
            OpenSrsGetType.Status => "status",
            OpenSrsGetType.WhoisPrivacyState => "whois_privacy_state",
            _ => throw new ArgumentOutOfRangeException(
                nameof(type),
                type,
                "Not a kind of data of the plugin.")
        };
    }

    /// <summary>
    /// Each arm must match the registry's spelling exactly. A new OpenSrsModifyData member needs
    /// its own arm here, or this method throws for it.
    /// </summary>
    public static string For(OpenSrsModifyData data)
    {
        return data switch
        {
            OpenSrsModifyData.ContactInfo => "contact_info",
            OpenSrsModifyData.ExpireAction => "expire_action",
            OpenSrsModifyData.Status => "status",
            OpenSrsModifyData.WhoisPrivacyState => "whois_privacy_state",
            _ => throw new ArgumentOutOfRangeException(
                nameof(data),
                data,
                "Not a kind of data of the plugin.")
        };
    }
}
