/*
 * Sends one command to the connection's endpoint and returns the parsed reply. The command is
 * written as XML and encoded to UTF-8 once, and that one array is both signed and posted as the
 * body. The response must end at the endpoint's host and carry status 200. Its body is read up to
 * a byte cap, decoded, and parsed by OpenSrsXmlReader, and a reply reporting failed reseller
 * authentication is thrown rather than returned. Transport faults raised by PluginHttp are turned
 * into OpenSrsApiException kinds by Failed.
 */
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;
using Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.Extensions.Logging;
using System.Net;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure;

internal sealed class OpenSrsApiClient : IOpenSrsApi
{
    private const string UsernameHeader = "X-Username";
    private const string SignatureHeader = "X-Signature";
    private const string XmlMediaType = "text/xml";

    private readonly IPanelTransport _transport;
    private readonly PluginHttp _http;
    private readonly ILogger _logger;

    public OpenSrsApiClient(IPanelTransport transport, PluginHttp http, ILogger logger)
    {
        _transport = transport;
        _http = http;
        _logger = logger;
    }

    public async Task<OpenSrsReply> SendAsync(
        OpenSrsConnection connection,
        OpenSrsCommand command,
        CancellationToken ct)
    {
        // The content and the signature both use this array, so the signed bytes are exactly the
        // posted bytes. Encoding the text a second time for either one could let the two drift
        // apart.
        byte[] body = System.Text.Encoding.UTF8.GetBytes(OpenSrsXmlWriter.Write(command));
        string text;

        using (var content = new ByteArrayContent(body))
        {
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(XmlMediaType);

            using var request = new HttpRequestMessage(HttpMethod.Post, connection.Endpoint)
            {
                Content = content
            };

            request.Headers.Add(UsernameHeader, connection.Username);

            // OpenSRS authenticates every request with a signature computed
            // from the exact bytes sent.
            request.Headers.Add(SignatureHeader, OpenSrsSignature.Sign(body, connection.Key));

            HttpClient client = _transport.CreateClient();

            try
            {
                using HttpResponseMessage response = await _http.SendAsync(
                    client, request, OpenSrsLimits.RequestTimeout, ct);

                // A redirect to another host is reported before the status
                // is judged.
                PluginHttp.EnsureFinalHost(response, connection.Endpoint);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw OpenSrsApiException.HttpStatus((int)response.StatusCode);

                // The read is capped at MaxReplyBytes (4 MB) and has its own timeout, separate
                // from the one used for sending.
                byte[] replyBody = await _http.ReadBoundedAsync(
                    response, OpenSrsLimits.MaxReplyBytes, OpenSrsLimits.RequestTimeout, ct);

                using var replyBuffer = new MemoryStream(replyBody);
                // With byte-order-mark detection on, a UTF-8, UTF-16 or UTF-32 mark overrides the
                // UTF-8 default and is dropped from the text, so the parser sees the declaration
                // first.
                using var reader = new StreamReader(replyBuffer, System.Text.Encoding.UTF8, true);

                text = await reader.ReadToEndAsync(ct);
            }
            catch (PluginHttpException fault)
            {
                throw Failed(fault, command);
            }
        }

        // Parsing needs only the decoded text, so it runs after the request, content and response
        // are disposed, and outside the PluginHttpException handler.
        OpenSrsReply reply = OpenSrsXmlReader.Read(text);

        // Only this one failing code is thrown. Any other unsuccessful reply is returned so the
        // caller can read its success flag and code.
        if (reply.Is(OpenSrsResponseCode.ResellerAuthenticationFailed))
            throw OpenSrsApiException.Authentication();

        return reply;
    }

    /// <summary>
    /// Failed returns the exception instead of throwing it, so the catch block's throw stays at the
    /// call site. A malformed or redirected exchange maps to its own kind without a log entry. Any
    /// other fault is logged with the action name and the fault kind, then reported as a transport
    /// failure.
    /// </summary>
    private OpenSrsApiException Failed(PluginHttpException fault, OpenSrsCommand command)
    {
        switch (fault.Fault)
        {
            case PluginHttpFault.MalformedResponse:
                return OpenSrsApiException.Malformed();

            case PluginHttpFault.Redirected:
                return OpenSrsApiException.Redirected();

            default:
                // Only the command name is logged, never the connection details.
                _logger.LogWarning(
                    "OpenSRS {Action} could not be exchanged ({ErrorType}).",
                    OpenSrsWireNames.For(command.Action), fault.Fault);

                return OpenSrsApiException.Transport();
        }
    }
}
