// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// The host's guarded HTTP calls for plugins: each within a timeout, with transport faults, a redirect
/// away from the endpoint and an oversized body turned into a <see cref="PluginHttpException"/>.
/// </summary>
public sealed class PluginHttp
{
    /// <summary>Sends the request within the timeout; the body is left unread.</summary>
    public async Task<HttpResponseMessage> SendAsync(
        HttpClient client, HttpRequestMessage request, TimeSpan timeout, CancellationToken ct)
    {
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
        limit.CancelAfter(timeout);
        try
        {
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, limit.Token);
        }
        catch (OperationCanceledException ex) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, "The request timed out.", ex);
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException)
        {
            // A refused or dropped connection and a failed TLS handshake all end here.
            throw new PluginHttpException(PluginHttpFault.Transport, "The request could not be exchanged.", ex);
        }
    }

    /// <summary>Throws when the request that answered was not sent to the endpoint's scheme, host and port.</summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri endpoint)
    {
        Uri? final = response.RequestMessage?.RequestUri;
        if (final is null ||
            !string.Equals(final.Scheme, endpoint.Scheme, StringComparison.OrdinalIgnoreCase) ||
            !string.Equals(final.Host, endpoint.Host, StringComparison.OrdinalIgnoreCase) ||
            final.Port != endpoint.Port)
            throw new PluginHttpException(PluginHttpFault.Redirected, "The answer came from another address.");
    }

    /// <summary>Reads the body within the timeout; a body past <paramref name="maxBytes"/> is malformed.</summary>
    public async Task<byte[]> ReadBoundedAsync(
        HttpResponseMessage response, int maxBytes, TimeSpan timeout, CancellationToken ct)
    {
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
        limit.CancelAfter(timeout);
        try
        {
            await using Stream stream = await response.Content.ReadAsStreamAsync(limit.Token);
            using var body = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await stream.ReadAsync(buffer, limit.Token)) > 0)
            {
                if (body.Length + read > maxBytes)
                    throw new PluginHttpException(PluginHttpFault.MalformedResponse, "The answer is too large.");
                body.Write(buffer, 0, read);
            }

            return body.ToArray();
        }
        catch (OperationCanceledException ex) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, "The answer timed out.", ex);
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException)
        {
            throw new PluginHttpException(PluginHttpFault.Transport, "The answer could not be read.", ex);
        }
    }
}
