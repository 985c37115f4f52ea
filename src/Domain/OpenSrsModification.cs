using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Domain;

/// <summary>
///     A change to one property of a domain, collected as the attributes of a modify command.
/// </summary>
internal sealed class OpenSrsModification
{
    /// <summary>
    /// Immutable: With returns a new modification. ToCommand always builds a Modify command on the
    /// domain object.
    /// </summary>
    private readonly OpenSrsAssoc _attributes;

    public OpenSrsModification(OpenSrsAssoc attributes)
    {
        _attributes = attributes;
        return;
    }

    public OpenSrsModification With(string key, OpenSrsValue value) => new(_attributes.With(key, value));

    public OpenSrsCommand ToCommand() => new(OpenSrsAction.Modify, OpenSrsObject.Domain, _attributes);
}
