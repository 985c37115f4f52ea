namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

/// <summary>XCP actions the adapter issues.</summary>
internal enum OpenSrsAction
{
    /// <summary>Query domain availability.</summary>
    Lookup = 1,

    /// <summary>Register or transfer a domain through the synchronous write path.</summary>
    SwRegister,

    /// <summary>Extend a registration.</summary>
    Renew,

    /// <summary>Read domain state.</summary>
    Get,

    /// <summary>Modify a domain.</summary>
    Modify,

    /// <summary>Read transfer status.</summary>
    CheckTransfer,

    /// <summary>Cancel a pending transfer.</summary>
    CancelTransfer,

    /// <summary>Read the reseller balance.</summary>
    GetBalance,

    /// <summary>Replace nameservers through the advanced-nameserver surface.</summary>
    AdvancedUpdateNameservers,

    /// <summary>List the orders recorded against one domain.</summary>
    GetOrdersByDomain,

    /// <summary>Read the DNS zone records for one domain.</summary>
    GetDnsZone,

    /// <summary>Replace the DNS zone records for one domain.</summary>
    SetDnsZone,

    /// <summary>List the domains expiring in a date range.</summary>
    GetDomainsByExpireDate,

    /// <summary>Suggest alternative domain names for a search string.</summary>
    NameSuggest,
}

/// <summary>XCP target objects, paired with an action on the wire.</summary>
internal enum OpenSrsObject
{
    /// <summary>An ordinary domain.</summary>
    Domain = 1,

    /// <summary>A domain transfer.</summary>
    Transfer,
}

/// <summary>The attribute selector for a <c>GET</c> request.</summary>
internal enum OpenSrsGetType
{
    /// <summary>Registration details and contacts.</summary>
    AllInfo = 1,

    /// <summary>The transfer authorization key.</summary>
    DomainAuthInfo,

    /// <summary>Registration and transfer status.</summary>
    Status,

    /// <summary>The whois-privacy state and whether it can be changed.</summary>
    WhoisPrivacyState,
}

/// <summary>The aspect of a domain a <c>MODIFY</c> request changes.</summary>
internal enum OpenSrsModifyData
{
    /// <summary>Contact details.</summary>
    ContactInfo = 1,

    /// <summary>The expire action.</summary>
    ExpireAction,

    /// <summary>Lifecycle status, including the registry lock.</summary>
    Status,

    /// <summary>The whois-privacy state.</summary>
    WhoisPrivacyState,
}

/// <summary>Operation scopes the registry can refuse with distinct messages.</summary>
internal enum OpenSrsRefusalScope
{
    /// <summary>A new registration.</summary>
    Register = 1,

    /// <summary>A transfer in.</summary>
    Transfer,

    /// <summary>A renewal.</summary>
    Renew,

    /// <summary>A contact change.</summary>
    Contact,
}

/// <summary>Numeric response codes the classifier inspects.</summary>
internal enum OpenSrsResponseCode
{
    /// <summary>Generic success.</summary>
    Success = 200,

    /// <summary>The queried domain is available.</summary>
    DomainAvailable = 210,

    /// <summary>The queried domain is taken.</summary>
    DomainTaken = 211,

    /// <summary>The operation made no change.</summary>
    NothingToDo = 220,

    /// <summary>A premium registration is waiting to be placed.</summary>
    WaitingRegistration = 221,

    /// <summary>The request was accepted for asynchronous processing.</summary>
    AcceptedForProcessing = 250,

    /// <summary>The registry rejected the reseller credentials.</summary>
    ResellerAuthenticationFailed = 410,

    /// <summary>The registry rejected the contact details.</summary>
    ContactRejected = 420,

    /// <summary>The reseller account has insufficient funds.</summary>
    InsufficientFunds = 440,

    /// <summary>The contact details were malformed.</summary>
    ContactFormatInvalid = 470,

    /// <summary>The registry did not know the requested object.</summary>
    ObjectMissing = 480,

    /// <summary>The domain is already registered.</summary>
    DomainAlreadyRegistered = 485,

    /// <summary>The domain cannot be transferred.</summary>
    DomainNotTransferable = 487,

    /// <summary>A transfer is blocked at the registry.</summary>
    TransferBlocked = 552,

    /// <summary>The registration period was already renewed.</summary>
    AlreadyRenewed = 555,

    /// <summary>Contact creation failed.</summary>
    ContactCreationFailed = 599,

    /// <summary>This reseller is not authorised to register the TLD.</summary>
    TldNotServiced = 701,
}

/// <summary>The internal categories a completed XCP exchange is classified into before any interpretation.</summary>
internal enum OpenSrsApiFailure
{
    /// <summary>The connection could not be opened or failed mid-exchange.</summary>
    Transport = 1,

    /// <summary>The endpoint answered with a well-formed but non-2xx status.</summary>
    HttpStatus,

    /// <summary>The reply was not well-formed XML carrying a result.</summary>
    Malformed,

    /// <summary>The endpoint refused the reseller credentials.</summary>
    Authentication,

    /// <summary>The truncated reply left the outcome unknown.</summary>
    Undecided,

    /// <summary>The reply was a queued acknowledgement rather than a confirmation.</summary>
    Queued,

    /// <summary>The registry rejected the command parameters as invalid.</summary>
    InvalidRequest,

    /// <summary>The endpoint asked the client to retry at another address.</summary>
    Redirected,
}

/// <summary>The outcomes a registration reply is sorted into.</summary>
internal enum OpenSrsRegistrationOutcome
{
    /// <summary>The registry confirmed the change is complete.</summary>
    Completed = 1,

    /// <summary>A name transfer or premium name entered a genuine waiting stage.</summary>
    Pending,

    /// <summary>The reply acknowledged asynchronous processing and is not a confirmation.</summary>
    Queued,

    /// <summary>The registry rejected the request for a stated reason.</summary>
    Rejected,

    /// <summary>The reply contained neither a confirmation, a queue statement, nor a refusal reason.</summary>
    Undecided,
}

/// <summary>The outcomes a domain-lookup reply is sorted into.</summary>
internal enum OpenSrsLookupOutcome
{
    /// <summary>Available for registration.</summary>
    Available = 1,

    /// <summary>Already registered.</summary>
    Taken,

    /// <summary>Available at a premium price.</summary>
    Premium,

    /// <summary>Waiting to be registered.</summary>
    WaitingRegistration,

    /// <summary>This reseller cannot register the TLD.</summary>
    NotServiced,

    /// <summary>The reply did not name a known outcome.</summary>
    Undecided,
}

/// <summary>The transfer-status words the registry reports, falling back to undefined on anything unrecognised.</summary>
internal enum OpenSrsTransferStatus
{
    /// <summary>The registry reported no transfer state.</summary>
    Undefined = 1,

    /// <summary>Waiting on the current registrant to respond.</summary>
    PendingOwner,

    /// <summary>Waiting on the administrative contact to respond.</summary>
    PendingAdmin,

    /// <summary>Forwarded to the registry and awaiting completion.</summary>
    PendingRegistry,

    /// <summary>The transfer finished.</summary>
    Completed,

    /// <summary>The transfer was cancelled.</summary>
    Cancelled,
}
