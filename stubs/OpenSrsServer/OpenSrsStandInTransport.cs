// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

using System.Net.Sockets;
using Hostpanel.Sdk.Plugins.Provisioning;

namespace OpenSrsServer;

/// <summary>
/// The host's transport as a host stand-in gives it to the plugin: one shared client whose connections
/// all go to the stand-in's loopback address, whatever host the URL names, and which accepts the
/// stand-in's self-signed certificate.
/// </summary>
public sealed class OpenSrsStandInTransport : IPanelTransport
{
    private readonly HttpClient _client;

    /// <param name="address">The stand-in's address; only its host and port are used.</param>
    public OpenSrsStandInTransport(Uri address)
    {
        var handler = new SocketsHttpHandler
        {
            ConnectCallback = async (_, ct) =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    await socket.ConnectAsync(address.Host, address.Port, ct);
                    return new NetworkStream(socket, ownsSocket: true);
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            },
        };
        handler.SslOptions.RemoteCertificateValidationCallback =
            (_, certificate, _, _) => certificate is not null && certificate.Subject == certificate.Issuer;
        _client = new HttpClient(handler);
    }

    public HttpClient CreateClient() => _client;
}
