using System.Collections.Generic;

using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// A page of the domains expiring in the window OpenSRS was asked about,
/// and whether the window has further pages.
/// </summary>
internal sealed record OpenSrsListedPage(
    IReadOnlyList<OpenSrsListedDomain> Domains,
    bool HasMore);
