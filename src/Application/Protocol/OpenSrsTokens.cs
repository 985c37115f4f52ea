/*
 * Holds the literal words the registry uses as values, covering availability, transfer status,
 * order status and type, and whois-privacy state, as opposed to the key names in OpenSrsKeys.
 */
namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>OpenSRS protocol-defined string values, kept apart from internal identifier names.</summary>
internal static class OpenSrsTokens
{
    // Availability and transfer-eligibility words.
    public const string Available = "available";
    public const string Taken = "taken";
    /// <summary>
    /// Unlike the other tokens, this value contains a space and capital letters.
    /// </summary>
    public const string PremiumName = "Premium Name";

    // Transfer-status words returned by the registry.
    public const string TransferUndefined = "undef";
    public const string TransferPendingOwner = "pending_owner";
    public const string TransferPendingAdmin = "pending_admin";
    public const string TransferPendingRegistry = "pending_registry";
    public const string TransferCompleted = "completed";
    public const string TransferCancelled = "cancelled";

    // Order-status words and order-type markers.
    public const string OrderPending = "pending";
    public const string OrderWaiting = "waiting";
    public const string OrderPendingFax = "pending_fax";
    public const string OrderOwnerApproval = "ca_owner_approval";
    /// <summary>
    /// These markers have the same strings as OpenSrsKeys.RegTypeNew and RegTypeTransfer but are
    /// separate constants.
    /// </summary>
    public const string OrderTypeNew = "new";
    public const string OrderTypeTransfer = "transfer";

    // Whois-privacy state words.
    public const string PrivacyEnabled = "enabled";
    public const string PrivacyDisabled = "disabled";
    /// <summary>
    /// The progressive forms here and the imperative forms below are each distinct strings from the
    /// settled states.
    /// </summary>
    public const string PrivacyEnabling = "enabling";
    public const string PrivacyDisabling = "disabling";
    public const string PrivacyEnable = "enable";
    public const string PrivacyDisable = "disable";
}
