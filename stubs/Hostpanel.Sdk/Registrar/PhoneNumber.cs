// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

using System.Globalization;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>A phone number in its E.164 parts.</summary>
public sealed record PhoneNumber(int CountryCode, string NationalNumber)
{
    /// <summary>The registry form: +, the country calling code, a dot and the national number.</summary>
    public string ToEpp() => "+" + CountryCode.ToString(CultureInfo.InvariantCulture) + "." + NationalNumber;
}
