/*
 * Percent-encodes a string byte by byte over its UTF-8 form and leaves unchanged only the
 * characters in the chosen safe set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class UrlEncoder
{
    /// <summary>
    /// These are the safe character sets, keyed by the standard argument. An unknown key falls back
    /// to the 3986 entry.
    /// </summary>
    private static Dictionary<int, string> s_unreservedSafeChars = new Dictionary<int, string>
    {
        { 3986, "-_.~" },
        { 1738, "-_!*'(),$" },
    };

    public static string Encode(int standard, string value, bool encodeReserved)
    {
        StringBuilder sb = new StringBuilder(value.Length * 2);

        if (!s_unreservedSafeChars.TryGetValue(standard, out string unreservedSafeChars))
            unreservedSafeChars = s_unreservedSafeChars[3986];

        string safeChars = unreservedSafeChars + (encodeReserved ? ":/?#[]@!$&'()*+,;=" : "");

        // Each UTF-8 byte is handled on its own, so 'é' (bytes C3 A9) becomes "%C3%A9". With key
        // 3986, "-/" becomes "-%2F" when encodeReserved is false and stays "-/" when it is true.
        foreach (byte b in Encoding.UTF8.GetBytes(value))
        {
            char c = (char)b;
            if (safeChars.IndexOf(c) != -1)
                sb.Append(c);
            else // encode
                sb.Append('%').Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", (int)c));
        }
        return sb.ToString();
    }

    public static string Encode(string value, bool encodeReserved) => Encode(3986, value, encodeReserved);
}
