/*
 * Maps a FrameworkElement's Name to a TimeSegment and uses that segment to show, bound, parse and
 * rewrite one part of a clock time. GetTimeField is the hub: formatting, field maximums, AM/PM
 * checks and patterns all branch on it. An element whose Name is not a TimeSegment name falls to
 * TimeSegment.unknown and gets empty text or default values. TryParseTime reads a whole time
 * string against a format and folds an AM/PM marker into the parsed hour. WithTimeField and
 * ConvertHourFormat build new DateTime values with one part changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

#pragma warning disable 1591

internal static class TimeFieldExtensions
{
    /// <summary>
    /// This Enum.TryParse overload is case-sensitive, so "Hour" and "hour" give different segments;
    /// an unmatched or empty Name yields unknown.
    /// </summary>
    public static TimeSegment GetTimeField(this FrameworkElement element) { TimeSegment enums; if (!Enum.TryParse<TimeSegment>(element.Name, out enums)) enums = TimeSegment.unknown; return enums; }
    /// <summary>
    /// Stores the segment in Name, which replaces any other name the element had.
    /// </summary>
    public static void SetTimeField(this FrameworkElement element, TimeSegment type) { element.Name = type.ToString(); }

    /// <summary>
    /// Converts a 0–23 hour to 12-hour form: 0 gives 12, 15 gives 3, and 1–12 pass through
    /// unchanged.
    /// </summary>
    public static int Normalize12Hour(this int hour)
    {
        if (hour == 0) return 12;
        if (hour > 12) return hour % 12;

        return hour;
    }
    public static bool IsHourField(this TextBox element) => element.GetTimeField() == TimeSegment.hour || element.GetTimeField() == TimeSegment.hhour;
    /// <summary>
    /// Returns 1 when the AM and PM designators share a first character, so callers read the second
    /// character to tell them apart; otherwise returns 0.
    /// </summary>
    public static int GetAmPmMatchIndex()
    {
        int ret = 0;
        if (TimeFormatInfo.GetPmDesignator()[0] == TimeFormatInfo.GetAmDesignator()[0]) ret++;
        return ret;
    }

    public static bool IsAmPmField(this FrameworkElement element) => element.GetTimeField() == TimeSegment.MarkerLong || element.GetTimeField() == TimeSegment.MarkerShort;
    public static bool IsNumericField(this FrameworkElement element) => element.GetTimeField() == TimeSegment.HHour || element.GetTimeField() == TimeSegment.hhour || element.GetTimeField() == TimeSegment.mminute || element.GetTimeField() == TimeSegment.ssecond;
    private static string FormatTimeField(FrameworkElement element, DateTime dateTime)
    {
        // Doubled-letter segments pad to two digits, so minute 5 shows as "05" for mminute but "5"
        // for minute.
        string format = element.IsNumericField() ? "{0:00}" : "{0:0}";
        switch (element.GetTimeField())
        {
            case TimeSegment.Hour:
            case TimeSegment.HHour:
                return string.Format(format, dateTime.Hour);
            case TimeSegment.hour:
            case TimeSegment.hhour:
                return string.Format(format, dateTime.Hour.Normalize12Hour());
            case TimeSegment.minute:
            case TimeSegment.mminute:
                return string.Format(format, dateTime.Minute);
            case TimeSegment.second:
            case TimeSegment.ssecond:
                return string.Format(format, dateTime.Second);
            case TimeSegment.MarkerShort:
                // Hours 0–11 give Hour / 12 == 0 and pick AM; hours 12–23 pick PM. Only the
                // character at GetAmPmMatchIndex is shown.
                return dateTime.Hour / 12 == 0 ? TimeFormatInfo.GetAmDesignator()[GetAmPmMatchIndex()].ToString() : TimeFormatInfo.GetPmDesignator()[GetAmPmMatchIndex()].ToString();
            case TimeSegment.MarkerLong:
                return dateTime.Hour / 12 == 0 ? TimeFormatInfo.GetAmDesignator() : TimeFormatInfo.GetPmDesignator();
        }
        return string.Empty;
    }
    public static void DisplayTime(this TextBox element, DateTime dateTime) { element.Text = FormatTimeField(element, dateTime); }
    /// <summary>
    /// Each value is one past the largest FormatTimeField can show for the segment: 23 for 24-hour,
    /// 12 after Normalize12Hour, and 59 for minutes and seconds. AM/PM and unknown segments also
    /// get 60.
    /// </summary>
    public static int GetFieldMaximum(this TextBox element)
    {
        switch (element.GetTimeField())
        {
            case TimeSegment.Hour:
            case TimeSegment.HHour:
                return 24;
            case TimeSegment.hour:
            case TimeSegment.hhour:
                return 13;
            default:
                return 60;
        }
    }
    /// <summary>
    /// Only 12-hour segments return 1; every other segment, including the 24-hour ones, returns 0.
    /// </summary>
    public static int GetAmPmIndex(this TextBox element)
    {
        switch (element.GetTimeField())
        {
            case TimeSegment.hour:
            case TimeSegment.hhour:
                return 1;
            default:
                return 0;
        }
    }
    /// <summary>
    /// Only the part matching type is replaced, and marker or unknown segments copy the value
    /// unchanged. A 12-hour value is stored as a 24-hour hour without conversion, and an
    /// out-of-range value such as hour 24 makes the DateTime constructor throw. Ticks below a
    /// millisecond are dropped.
    /// </summary>
    public static DateTime WithTimeField(this DateTime v, int value, TimeSegment type) => new DateTime(v.Year, v.Month, v.Day, type == TimeSegment.Hour || type == TimeSegment.HHour || type == TimeSegment.hour || type == TimeSegment.hhour ? value : v.Hour, type == TimeSegment.minute || type == TimeSegment.mminute ? value : v.Minute, type == TimeSegment.second || type == TimeSegment.ssecond ? value : v.Second, v.Millisecond, v.Kind);
    /// <summary>
    /// Moves the hour into the requested half of the day: 15:00 with isAM gives 3:00, and 9:00
    /// without it gives 21:00. An hour already in that half is kept.
    /// </summary>
    public static DateTime ConvertHourFormat(this DateTime v, bool isAM)
    {
        int newHour = v.Hour;
        if (isAM == true && newHour >= 12) newHour -= 12;
        else if (isAM == false && newHour < 12) newHour += 12;

        return new DateTime(v.Year, v.Month, v.Day, newHour, v.Minute, v.Second, v.Millisecond, v.Kind);
    }
    /// <summary>
    /// A TextBlock yields its own text. For other elements the pieces are joined: Hour gives
    /// ":dHd:ddd1", hhour gives ":dhd:ddmd1", and markers return early.
    /// </summary>
    public static string GetFieldPattern(this FrameworkElement element)
    {
        if (element is TextBlock) return ((TextBlock)element).Text;
        if (element.GetTimeField() == TimeSegment.MarkerLong) return ":dd";
        if (element.GetTimeField() == TimeSegment.MarkerShort) return ":d";

        string ret = ":d";
        switch (element.GetTimeField())
        {
            case TimeSegment.Hour:
            case TimeSegment.HHour:
                ret += "Hd";
                break;
            case TimeSegment.hour:
            case TimeSegment.hhour:
                ret += "hd";
                break;
            case TimeSegment.minute:
            case TimeSegment.mminute:
                ret += "m";
                break;
            case TimeSegment.second:
            case TimeSegment.ssecond:
                ret += "s";
                break;
        }
        ret += ":dd";
        if (element.GetTimeField() == TimeSegment.HHour || element.GetTimeField() == TimeSegment.hhour || element.GetTimeField() == TimeSegment.mminute || element.GetTimeField() == TimeSegment.ssecond) ret += "m";

        return ret + "d1";
    }
    /// <summary>
    /// Walks str and format together with indices s and f. For example, "7:30:15" with "H:mm:ss"
    /// gives 7, 30 and 15, and "12:5" with "hh:mm" gives 12 and 5.
    /// </summary>
    public static bool TryParseTime(string str, string format, out int hour, out int minute, out int second)
    {
        // Zeroing the outputs first means they hold zeros on every false return, including null or
        // empty input.
        hour = 0; minute = 0; second = 0;
        if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(format)) return false;

        bool ret = true;

        int s = 0, f = 0;
        while (ret && s < str.Length && f < format.Length)
        {
            if (format[f] == 'h' || format[f] == 'H' || format[f] == 'm' || format[f] == 's')
            {
                // Setting ret to false and continuing ends the loop, because the while condition
                // checks ret.
                if (!char.IsDigit(str, s)) { ret = false; continue; }

                string digit = str[s++].ToString();
                // At most two digits are read per field, so in "123" the third digit must match
                // the next format character.
                if (s < str.Length && char.IsDigit(str, s)) digit += str[s++].ToString();

                int result = int.Parse(digit);
                // && binds tighter than ||, so hours must be below 24 and every field below 60;
                // "75" fails as minutes.
                if ((format[f] == 'h' || format[f] == 'H') && result >= 24 || result >= 60) { ret = false; continue; }

                if (format[f] == 'h' || format[f] == 'H') hour = result;
                else if (format[f] == 'm') minute = result;
                else second = result;

                // A doubled letter such as "mm" is one field, so both format characters are
                // skipped after a single read.
                if ((f + 1) < format.Length && format[f] == format[f + 1]) f += 2;
                else f++;
            }
            else if (format[f] == 't')
            {
                // A single 't' checks only the first designator character. "tt" also needs a
                // second character matching either designator's second character, and when both
                // designators start alike, that second character decides isPM.
                bool isPM = str[s] == TimeFormatInfo.GetPmDesignator()[0];
                if (str[s] == TimeFormatInfo.GetAmDesignator()[0] || str[s] == TimeFormatInfo.GetPmDesignator()[0]) s++;
                if ((f + 1) < format.Length && format[f] == format[f + 1])
                {
                    if (s < str.Length && (str[s] == TimeFormatInfo.GetAmDesignator()[1] || str[s] == TimeFormatInfo.GetPmDesignator()[1]))
                    {
                        if (isPM && str[s] != TimeFormatInfo.GetPmDesignator()[1]) isPM = false;
                        s++;
                    }
                    else ret = false;

                    f += 2;
                }
                else f++;

                // The marker adjusts the hour already read, so it takes effect only when the hour
                // field comes earlier in format: PM turns 9 into 21, and AM turns 12 into 0.
                if (isPM && hour < 12) hour = (hour + 12);
                else if (!isPM && hour == 12) hour = 0;
            }
            else if (str[s] == format[f]) { s++; f++; }
            else ret = false;
        }
        // Leftover input or format fails the parse: "7:30" against "H:mm:ss" returns false even
        // though 7 and 30 were read.
        if (s < str.Length || f < format.Length) ret = false;

        return ret;
    }
}
