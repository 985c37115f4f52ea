using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// One command run against a domain of the reseller's account: what it does, and to what. Every command the plugin sends goes through this one shape, because that is the only shape the wire has.
internal sealed record OpenSrsCommand(OpenSrsAction Action, OpenSrsObject Target, OpenSrsAssoc? Attributes);
