using System.Collections.Generic;
using System.Text;

/// <summary>
/// Percent-encodes strings according to the character sets of the supported RFCs.
/// </summary>
internal static class UrlEncoder
{
    private static Dictionary<int, string> m_SafeCharacters = new Dictionary<int, string>
    {
        { 3986, StringLookup.GetString(988790769) },
        { 1738, StringLookup.GetString(988790328) }
    };

    /// <summary>
    /// Encodes the value using the character set of the specified RFC.
    /// </summary>
    /// <param name="rfc">The RFC number which defines the characters left unencoded.</param>
    /// <param name="value">The value to encode.</param>
    /// <param name="keepExtraCharacters">Whether the additional characters are left unencoded too.</param>
    /// <returns>The encoded value.</returns>
    public static string Encode(int rfc, string value, bool keepExtraCharacters)
    {
        var result = new StringBuilder(value.Length * 2);

        if (!m_SafeCharacters.TryGetValue(rfc, out var safeCharacters))
            safeCharacters = StringLookup.GetString(988790769);

        string allowedCharacters = safeCharacters + (keepExtraCharacters ? StringLookup.GetString(988790368) : string.Empty);

        foreach (byte b in Encoding.UTF8.GetBytes(value))
        {
            char c = (char)b;
            if (allowedCharacters.IndexOf(c) != -1)
                result.Append(c);
            else
                result.Append('%').Append(string.Format(StringLookup.GetString(988790423), (int)c));
        }

        return result.ToString();
    }

    /// <summary>
    /// Encodes the value according to RFC 3986.
    /// </summary>
    /// <param name="value">The value to encode.</param>
    /// <param name="keepExtraCharacters">Whether the additional characters are left unencoded too.</param>
    /// <returns>The encoded value.</returns>
    public static string Encode(string value, bool keepExtraCharacters)
    {
        return Encode(3986, value, keepExtraCharacters);
    }
}
