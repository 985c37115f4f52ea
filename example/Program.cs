// The host's part: creates the plugin's provider over the OpenSRS stand-in's transport and runs one job.
// Usage: OPENSRS_USERNAME=... OPENSRS_KEY=... dotnet run --project example -- <Job> < context.json
// Settings (environment): OPENSRS_USERNAME, OPENSRS_KEY, OPENSRS_TEST_MODE (true), OPENSRS_API_URL (blank: the
// host for the mode), OPENSRS_STAND_IN (the stand-in's address, https://localhost:55443/).

using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Logging;
using OpenSrsServer;
using Renrelia.Hostpanel.Plugins.OpenSrs;

// Built once for all jobs. Setting gives the fallback for an unset or empty variable, so missing
// credentials travel as empty strings. bool.Parse accepts true or false in any letter case and
// throws a FormatException on anything else, such as yes or 1.
var connection = new RegistrarConnection(
    Setting("OPENSRS_USERNAME", string.Empty),
    Setting("OPENSRS_KEY", string.Empty),
    Setting("OPENSRS_API_URL", string.Empty),
    bool.Parse(Setting("OPENSRS_TEST_MODE", "true")));
// A threshold of Trace sends every log line to standard error, which leaves standard output to the
// JSON result alone.
using var logging = LoggerFactory.Create(log => log.AddConsole(console => console.LogToStandardErrorThreshold = LogLevel.Trace));
IRegistrarPort port = new OpenSrsRegistrarProvider(
    new OpenSrsStandInTransport(new Uri(Setting("OPENSRS_STAND_IN", "https://localhost:55443/"))),
    logging.CreateLogger("OpenSrs"));
// Web defaults read property names case-insensitively and write them in camelCase. Enums go by
// name both ways, and relaxed escaping keeps characters such as + and & and non-ASCII letters as
// they are.
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
{
    Converters = { new JsonStringEnumConverter() }, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
};
var ct = CancellationToken.None;

// Each entry reads its own context type and then overwrites Connection with the one from the
// environment, so a connection in the JSON never takes effect. Awaiting inside the lambda boxes
// each job's own result type as object. Job names match case-sensitively, so register does not
// find Register.
var jobs = new Dictionary<string, Func<string, Task<object>>>
{
    ["TestConnection"] = Job<RegistrarTestConnectionContext>(async c => await port.TestConnectionAsync(c with { Connection = connection }, ct)),
    ["CheckAvailability"] = Job<RegistrarAvailabilityContext>(async c => await port.CheckAvailabilityAsync(c with { Connection = connection }, ct)),
    ["Register"] = Job<RegistrarRegisterContext>(async c => await port.RegisterAsync(c with { Connection = connection }, ct)),
    ["Transfer"] = Job<RegistrarTransferContext>(async c => await port.TransferAsync(c with { Connection = connection }, ct)),
    ["Renew"] = Job<RegistrarRenewContext>(async c => await port.RenewAsync(c with { Connection = connection }, ct)),
    ["CheckDomainActive"] = Job<RegistrarDomainContext>(async c => await port.CheckDomainActiveAsync(c with { Connection = connection }, ct)),
    ["CancelTransfer"] = Job<RegistrarDomainContext>(async c => await port.CancelTransferAsync(c with { Connection = connection }, ct)),
    ["GetContact"] = Job<RegistrarDomainContext>(async c => await port.GetContactAsync(c with { Connection = connection }, ct)),
    ["SetContact"] = Job<RegistrarContactContext>(async c => await port.SetContactAsync(c with { Connection = connection }, ct)),
    ["GetDnsRecords"] = Job<RegistrarDomainContext>(async c => await port.GetDnsRecordsAsync(c with { Connection = connection }, ct)),
    ["AddDnsRecord"] = Job<RegistrarDnsRecordContext>(async c => await port.AddDnsRecordAsync(c with { Connection = connection }, ct)),
    ["UpdateDnsRecord"] = Job<RegistrarDnsRecordUpdateContext>(async c => await port.UpdateDnsRecordAsync(c with { Connection = connection }, ct)),
    ["DeleteDnsRecord"] = Job<RegistrarDnsRecordRemovalContext>(async c => await port.DeleteDnsRecordAsync(c with { Connection = connection }, ct)),
    ["SetNameservers"] = Job<RegistrarNameserversContext>(async c => await port.SetNameserversAsync(c with { Connection = connection }, ct)),
    ["SetAutoRenew"] = Job<RegistrarFlagContext>(async c => await port.SetAutoRenewAsync(c with { Connection = connection }, ct)),
    ["SetWhoisPrivacy"] = Job<RegistrarFlagContext>(async c => await port.SetWhoisPrivacyAsync(c with { Connection = connection }, ct)),
    ["SetRegistrarLock"] = Job<RegistrarFlagContext>(async c => await port.SetRegistrarLockAsync(c with { Connection = connection }, ct)),
    ["InitiateOutgoingTransfer"] = Job<RegistrarDomainContext>(async c => await port.InitiateOutgoingTransferAsync(c with { Connection = connection }, ct)),
    ["GetEppCode"] = Job<RegistrarDomainContext>(async c => await port.GetEppCodeAsync(c with { Connection = connection }, ct)),
    ["ListDomains"] = Job<RegistrarDomainListContext>(async c => await port.ListDomainsAsync(c with { Connection = connection }, ct)),
    ["SuggestDomains"] = Job<RegistrarSuggestionContext>(async c => await port.SuggestDomainsAsync(c with { Connection = connection }, ct)),
};

// No argument, two arguments or an unknown job name all end here with exit code 2, before standard
// input is read.
if (args.Length != 1 || !jobs.TryGetValue(args[0], out var run))
{
    Console.Error.WriteLine("Usage: <job> with its context as JSON on standard input. Jobs: " + string.Join(", ", jobs.Keys));
    return 2;
}

string input = Console.In.ReadToEnd();
// Blank input becomes an empty object, so the context has no property set. A literal null gives a
// null context, on which the with expression throws. Exceptions from deserializing or from the job
// are not caught and end the program.
object result = await run(string.IsNullOrWhiteSpace(input) ? "{}" : input);
// Passing the runtime type makes the serializer write the concrete result's properties rather than
// those of object.
Console.WriteLine(JsonSerializer.Serialize(result, result.GetType(), json));
// Exit code 0 follows every job that returns, also when the printed result is a refusal.
return 0;

// A job reads its context from JSON, the connection left for the host to fill in.
Func<string, Task<object>> Job<TContext>(Func<TContext, Task<object>> job) =>
    input => job(JsonSerializer.Deserialize<TContext>(input, json)!);

// Only an empty value counts as missing: a variable set to spaces is returned as it is.
static string Setting(string name, string fallback) =>
    Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : fallback;
