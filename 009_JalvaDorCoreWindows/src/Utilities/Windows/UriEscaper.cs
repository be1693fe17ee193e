/*
 * Percent-encodes a string byte by byte over its UTF-8 form. The allowed set is chosen by an
 * integer key, and unknown keys fall back to the set for 3986. Each byte whose character is
 * allowed is copied as is, and every other byte becomes '%' followed by its value written with a
 * resolved format.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class UriEscaper
{
  private static Dictionary<Int32, String> allowedCharacterSets = new Dictionary<Int32, String>
  {
    { 3986, StringResolver.GetString(-1741632990) },
    { 1738, StringResolver.GetString(-1741632807) }
  };

  public static String Escape(int characterSet, String value, Boolean allowExtraCharacters)
  {
    // Twice the input length is only a starting capacity, and the builder still grows if needed.
    var result = new StringBuilder(value.Length * 2);
    String allowed;
    if (!allowedCharacterSets.TryGetValue(characterSet, out allowed))
      allowed = StringResolver.GetString(-1741632990);
    var characters = allowed + (allowExtraCharacters ? StringResolver.GetString(-1741632879) : String.Empty);
    var bytes = Encoding.UTF8.GetBytes(value);
    foreach (Byte b in bytes)
    {
      // Casting single bytes means a character of two UTF-8 bytes is tested and escaped as two
      // separate bytes.
      var c = (char)b;
      if (characters.IndexOf(c) != -1)
      {
        result.Append(c);
      }
      else
      {
        result.Append('%').Append(String.Format(StringResolver.GetString(-1741632888), (Int32)c));
      }
    }
    return result.ToString();
  }

  public static String Escape(String value, Boolean allowExtraCharacters)
  {
    return Escape(3986, value, allowExtraCharacters);
  }
}
