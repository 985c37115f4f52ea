using Renrelia.Hostpanel.Plugins.OpenSrs.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

/// <summary>
/// The protocol facts behind 'MODIFY': the starting point of a command that
/// edits one part of a domain.
/// The object is fixed: the command built here always targets 'DOMAIN'.
/// </summary>
internal sealed class OpenSrsModification
{
    private readonly OpenSrsAssoc _attributes;

    public OpenSrsModification(OpenSrsAssoc attributes)
    {
        _attributes = attributes;
    }

    /// <summary>
    /// Adds one attribute. The action and object never change, so only the attributes tell one
    /// modification from another.
    /// </summary>
    public OpenSrsModification With(string key, OpenSrsValue value)
    {
        return new OpenSrsModification(_attributes.With(key, value));
    }

    /// <summary>
    /// Always MODIFY on DOMAIN; the attributes alone decide which part of the domain is edited.
    /// </summary>
    public OpenSrsCommand ToCommand()
    {
        return new OpenSrsCommand(
            OpenSrsAction.Modify,
            OpenSrsObject.Domain,
            _attributes);
    }
}
