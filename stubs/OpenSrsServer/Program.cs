// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.
// Settings come from the command line or the environment: Port, HostName, Resellers:<username>=<key>,
// PricePerYear, Balance, PageSize.

using OpenSrsServer;

var (app, address) = await OpenSrsStandIn.StartAsync(args);
Console.WriteLine($"OpenSRS stand-in listening on {address}");
await app.WaitForShutdownAsync();
