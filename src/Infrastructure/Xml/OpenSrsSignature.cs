using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using System.Security.Cryptography;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Infrastructure.Xml;

/// <summary>
/// The request signature OpenSRS checks against the exact bytes it received.
/// </summary>
internal static class OpenSrsSignature
{
    /// <summary>
    /// The inner digest is hashed as its lower-case hex text, not its raw bytes, and the key is
    /// appended in both rounds.
    /// </summary>
    public static string Sign(byte[] body, string key)
    {
        string inner = Hex(MD5.HashData([.. body, .. System.Text.Encoding.UTF8.GetBytes(key)]));

        return Hex(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(inner + key)));
    }

    private static string Hex(byte[] digest) => Convert.ToHexString(digest).ToLowerInvariant();
}
