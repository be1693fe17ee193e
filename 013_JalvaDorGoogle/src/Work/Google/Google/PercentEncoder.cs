using System;
using System.Collections.Generic;
using System.Text;

internal static class PercentEncoder
{
    /// <summary>
    /// Mapping between RFC number and its required characters that need to be escaped.
    /// </summary>
    private static Dictionary<int, string> reservedSymbolsByRfc = new Dictionary<Int32, string>()
    {
        {3986, UriEscape.Rfc3986Reserved},
        {1738, UriEscape.Rfc1738Reserved}
    };

    /// <summary>
    /// Convert String to its escaped counterpart.
    /// </summary>
    /// <param name="rfc">The RFC number (3986 or 1738).</param>
    /// <param name="stringToEscape">The string to escape.</param>
    /// <param name="isPath">Indicates whether source escape is a path.</param>
    /// <returns>The escaped string.</returns>
    public static string PercentEncodeWithSet(int rfc, string stringToEscape, bool isPath)
    {
        StringBuilder stringBuilder = new StringBuilder(stringToEscape.Length * 2);
        char compValue;

        string reservedSymbols;
        if (!reservedSymbolsByRfc.TryGetValue(rfc, out reservedSymbols))
        {
            reservedSymbols = UriEscape.Rfc3986Reserved;
        }

        string notEscape = reservedSymbols + (isPath ? UriEscape.RelativePathSymbols : string.Empty);

        foreach (byte symbol in Encoding.UTF8.GetBytes(stringToEscape))
        {
            compValue = (char)symbol;
            if (notEscape.IndexOf(compValue) != -1)
            {
                stringBuilder.Append(compValue);
            }
            else
            {
                stringBuilder.Append('%').Append(String.Format("{0:X2}", (int)compValue));
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Convert String to its escaped counterpart.
    /// </summary>
    /// <param name="stringToEscape">The string to escape.</param>
    /// <param name="isPath">Indicates whether source escape is a path.</param>
    /// <returns>The escaped string.</returns>
    public static string PercentEncode(string stringToEscape, bool isPath)
    {
        return PercentEncodeWithSet(3986, stringToEscape, isPath);
    }
}
