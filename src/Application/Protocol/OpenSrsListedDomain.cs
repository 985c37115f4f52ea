using System;
using Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>A domain a listing reply names, with the day it expires.</summary>
internal sealed record OpenSrsListedDomain(OpenSrsDomainName Name, DateOnly ExpiresOn);
