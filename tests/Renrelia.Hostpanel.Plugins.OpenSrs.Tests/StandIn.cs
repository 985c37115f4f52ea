using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using OpenSrsServer;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Tests;

/// <summary>
/// The OpenSRS stand-in started in-process on a free loopback port, and the plugin's provider made
/// as the host makes it, over the stand-in's transport.
/// </summary>
public sealed class StandIn : IAsyncLifetime
{
    private static int _names;

    public WebApplication App { get; private set; } = null!;

    public Uri Address { get; private set; } = null!;

    public IRegistrarPort Port { get; private set; } = null!;

    /// <summary>Settings beside the resellers alice, bob and dave; the page size is 2.</summary>
    public string[] Settings { get; init; } = ["--Balance=100000", "--PricePerYear=10"];

    public static RegistrarContact Contact { get; } = new(
        "Ada", "Lovelace", null, "ada@example.org", "+44.2071234567", "1 Main Street", null, "London", "", "N1 9GU", "GB");

    public async Task InitializeAsync()
    {
        string[] args = ["--Port=0", "--PageSize=2", "--Resellers:alice=alice-key", "--Resellers:bob=bob-key", "--Resellers:dave=dave-key", .. Settings];
        (App, Address) = await OpenSrsStandIn.StartAsync(args);
        Port = new OpenSrsRegistrarProvider(new OpenSrsStandInTransport(Address), NullLogger.Instance);
    }

    public async Task DisposeAsync() => await App.DisposeAsync();

    /// <summary>The reseller's connection, to the test host as a panel in test mode holds it.</summary>
    public static RegistrarConnection As(string reseller, string? key = null) =>
        new(reseller, key ?? reseller + "-key", null, true);

    /// <summary>A name no other test uses.</summary>
    public static string NewName(string tld = "com") => $"job{Interlocked.Increment(ref _names)}x{Guid.NewGuid():N}"[..20] + "." + tld;

    public static RegistrarDomain DomainOf(string name) => new(name, name);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        string name, string reseller = "alice", RegistrarContact? contact = null, int years = 1) =>
        Port.RegisterAsync(new RegistrarRegisterContext(
            As(reseller), name, years, [], new Dictionary<string, string>(), contact ?? Contact,
            new RegistrarRoleContacts(null, null, null), false, true), CancellationToken.None);
}
