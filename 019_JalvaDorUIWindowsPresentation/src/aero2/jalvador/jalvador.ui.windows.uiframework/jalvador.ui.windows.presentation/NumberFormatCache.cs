/*
 * Reads the current culture's NumberFormatInfo once, in the static constructor, so later culture
 * changes are not seen.
 */
using System.Globalization;

internal static class NumberFormatCache
{
  private static NumberFormatInfo numberFormat;

  static NumberFormatCache()
  {
    NumberFormatCache.numberFormat = CultureInfo.CurrentCulture.NumberFormat;
  }

  public static string GetDecimalSeparator()
  {
    return NumberFormatCache.numberFormat.NumberDecimalSeparator;
  }

  public static string GetNegativeSign()
  {
    return NumberFormatCache.numberFormat.NegativeSign;
  }

  public static bool HasLeadingNegativeSign()
  {
    // Patterns 0 to 2 put the sign or parenthesis before the number; 3 and 4 put it after.
    return NumberFormatCache.numberFormat.NumberNegativePattern < 3;
  }
}
