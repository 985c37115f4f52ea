using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     A complete order to OpenSRS: what is to be done, to what, with which attributes. The credentials are not part
///     of it.
/// </summary>
internal sealed record OpenSrsCommand(OpenSrsAction Action, OpenSrsObject Target, OpenSrsAssoc? Attributes);
