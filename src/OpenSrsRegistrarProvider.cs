/*
 * Implements the host's registrar port by building the plugin's services once and forwarding each
 * port call, unchanged, to one of them. The constructor creates a single OpenSrsApiClient over the
 * host's transport and logger, an OpenSrsDirectory over that client and an OpenSrsDomainGate over
 * the directory, then hands these shared instances to seven services. Every port method is one
 * expression that returns the service's task as it is, so results, refusals and exceptions reach
 * the host with no added checks, logging or catching. No state is kept per call, and the fields
 * are set only in the constructor.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application;
using Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure;

namespace Renrelia.Hostpanel.Plugins.OpenSrs;

/// <summary>
/// The OpenSRS registrar as the host calls it: the plugin's services, made once over the host's
/// transport and logger, each port method handing its call on to one of them.
/// </summary>
public sealed class OpenSrsRegistrarProvider : IRegistrarPort
{
    /// <summary>
    /// One service per group of jobs. All of them share the same API client, so a change to how
    /// that client is built reaches every job.
    /// </summary>
    private readonly OpenSrsConnectionTester _tester;
    private readonly OpenSrsOrders _orders;
    private readonly OpenSrsContacts _contacts;
    private readonly OpenSrsDnsRecords _dnsRecords;
    private readonly OpenSrsDomainSettings _settings;
    private readonly OpenSrsDomainList _domainList;
    private readonly OpenSrsSuggestions _suggestions;

    /// <summary>
    /// Order matters here: the client must exist before the directory, and the directory before the
    /// gate. Orders gets the directory directly, while contacts, DNS records and domain settings
    /// reach it only through the shared gate.
    /// </summary>
    public OpenSrsRegistrarProvider(IPanelTransport transport, ILogger logger)
    {
        // A new PluginHttp is made for each provider rather than being passed in by the host.
        var api = new OpenSrsApiClient(transport, new PluginHttp(), logger);
        var directory = new OpenSrsDirectory(api);
        var gate = new OpenSrsDomainGate(directory);

        // Only the tester and the API client are given the logger; the other services get none.
        _tester = new OpenSrsConnectionTester(api, logger);
        _orders = new OpenSrsOrders(api, directory);
        _contacts = new OpenSrsContacts(api, gate);
        _dnsRecords = new OpenSrsDnsRecords(api, gate);
        _settings = new OpenSrsDomainSettings(api, gate);
        // Only the domain list is given a clock, and it is the system one, so its dates follow
        // real time and cannot be set from a test through this constructor.
        _domainList = new OpenSrsDomainList(api, TimeProvider.System);
        _suggestions = new OpenSrsSuggestions(api);
    }

    /// <summary>
    /// Each port method passes the host's context and token on as given and returns the service's
    /// task without awaiting it.
    /// </summary>
    public Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct) =>
        _tester.TestAsync(context, ct);

    /// <summary>
    /// Availability, registration, transfer, renewal, activity checks and transfer cancellation all
    /// go to the one orders service.
    /// </summary>
    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context, CancellationToken ct) =>
        _orders.CheckAvailabilityAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context, CancellationToken ct) =>
        _orders.RegisterAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context, CancellationToken ct) =>
        _orders.TransferAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context, CancellationToken ct) =>
        _orders.RenewAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _orders.CheckDomainActiveAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _orders.CancelTransferAsync(context, ct);

    /// <summary>
    /// Contacts, DNS records and domain settings below go to services built over the shared gate.
    /// </summary>
    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _contacts.GetContactAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context, CancellationToken ct) =>
        _contacts.SetContactAsync(context, ct);

    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _dnsRecords.GetAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context, CancellationToken ct) =>
        _dnsRecords.AddAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context, CancellationToken ct) =>
        _dnsRecords.UpdateAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context, CancellationToken ct) =>
        _dnsRecords.DeleteAsync(context, ct);

    /// <summary>
    /// Nameservers, the three flags, outgoing transfers and EPP codes all go to the domain settings
    /// service.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context, CancellationToken ct) =>
        _settings.SetNameserversAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context, CancellationToken ct) =>
        _settings.SetAutoRenewAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context, CancellationToken ct) =>
        _settings.SetWhoisPrivacyAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context, CancellationToken ct) =>
        _settings.SetRegistrarLockAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _settings.InitiateOutgoingTransferAsync(context, ct);

    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _settings.GetEppCodeAsync(context, ct);

    /// <summary>
    /// Listing and suggestions go to services built over the API client alone.
    /// </summary>
    public Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(
        RegistrarDomainListContext context, CancellationToken ct) =>
        _domainList.ListAsync(context, ct);

    public Task<ValueResult<IReadOnlyList<string>, RegistrarRefusalReason>> SuggestDomainsAsync(
        RegistrarSuggestionContext context, CancellationToken ct) =>
        _suggestions.SuggestAsync(context, ct);
}
