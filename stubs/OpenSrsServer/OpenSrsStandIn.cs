// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace OpenSrsServer;

/// <summary>
/// Builds and starts the stand-in: HTTPS on a loopback port with a certificate made at start, one
/// POST endpoint that checks the reseller's signature and hands the command to the registry.
/// </summary>
public static class OpenSrsStandIn
{
    /// <summary>Starts the stand-in with settings read from <paramref name="args"/> and the environment.</summary>
    public static async Task<(WebApplication App, Uri Address)> StartAsync(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var settings = builder.Configuration.Get<OpenSrsStandInSettings>() ?? new OpenSrsStandInSettings();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var certificate = Certificate(settings.HostName);
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, settings.Port, listen => listen.UseHttps(certificate)));

        var app = builder.Build();
        var registry = new OpenSrsRegistry(settings, TimeProvider.System);
        app.MapPost("/", async (HttpRequest request) =>
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            byte[] body = buffer.ToArray();
            if (OpenSrsEnvelope.ReadCommand(body) is not { } command) return Results.BadRequest();

            string username = request.Headers["X-Username"].ToString();
            var reply = settings.Resellers.TryGetValue(username, out var key) &&
                        request.Headers["X-Signature"].ToString() == Sign(body, key)
                ? registry.Handle(username, command.Action, command.Target, command.Attributes)
                : OpenSrsStandInReply.Fail(410, "Authentication error");
            return Results.Bytes(OpenSrsEnvelope.WriteReply(reply), "text/xml");
        });

        await app.StartAsync();
        return (app, new Uri(app.Urls.First()));
    }

    /// <summary>md5hex(md5hex(body + key) + key), over the exact bytes received.</summary>
    private static string Sign(byte[] body, string key)
    {
        string inner = Convert.ToHexStringLower(MD5.HashData([.. body, .. Encoding.UTF8.GetBytes(key)]));
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(inner + key)));
    }

    private static X509Certificate2 Certificate(string hostName)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN={hostName}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName(hostName);
        request.CertificateExtensions.Add(names.Build());
        using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
    }
}
