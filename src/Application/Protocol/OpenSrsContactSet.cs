namespace Renrelia.Hostpanel.Plugins.OpenSrs.Application.Protocol;

// The contact blocks a registration sends: owner, admin and billing always, tech only when given. Its text form names no contact data.
internal sealed record OpenSrsContactSet(OpenSrsAssoc Owner, OpenSrsAssoc Admin, OpenSrsAssoc Billing, OpenSrsAssoc? Tech)
{
    /// <summary>
    /// This replaces the record's generated text form, which would list every contact field, so
    /// logging the set writes only its type name.
    /// </summary>
    public override string ToString()
    {
        return nameof(OpenSrsContactSet);
    }
}
