using Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application;

/// <summary>
///     A domain held through the gate, with the connection it was looked up on and what the
///     lookup returned.
/// </summary>
internal sealed class OpenSrsHeldDomain
{
    public OpenSrsHeldDomain(
        OpenSrsConnection connection,
        OpenSrsDomainName name,
        OpenSrsDomainInfo info)
    {
        Connection = connection;
        Name = name;
        Info = info;
    }

    public OpenSrsConnection Connection { get; }

    public OpenSrsDomainName Name { get; }

    public OpenSrsDomainInfo Info { get; }

    /// <summary>
    /// Returns only the type name, so formatting a held domain, as in a log, shows none of its
    /// connection, name or info.
    /// </summary>
    public override string ToString() => "OpenSrsHeldDomain";
}
