/*
 * Exposes the long time pattern and the AM and PM designators of the culture that is current when
 * the type is first used; later culture changes do not reach them.
 */
using System.Globalization;

internal static class TimeFormatInfo
{
	private static DateTimeFormatInfo dateTimeFormat;

	static TimeFormatInfo()
	{
		dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
	}

	public static string GetLongTimePattern()
	{
		return dateTimeFormat.LongTimePattern;
	}

	public static string GetAmDesignator()
	{
		return dateTimeFormat.AMDesignator;
	}

	public static string GetPmDesignator()
	{
		return dateTimeFormat.PMDesignator;
	}
}
