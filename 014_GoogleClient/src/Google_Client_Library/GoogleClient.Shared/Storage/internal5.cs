/*
 * Parses a date string by invariant-culture rules, adjusting any zone offset to UTC.
 */
using System;
using System.Globalization;

static class DateTimeStringExtensions
{
	internal static DateTime ToUtcDateTime(this string value)
	{
		return DateTime.Parse(value, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal);
	}
}
