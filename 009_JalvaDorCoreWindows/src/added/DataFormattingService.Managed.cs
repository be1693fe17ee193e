// Added: the size text as Shlwapi's StrFormatByteSize/StrFormatKBSize write it (three significant digits, truncated),
// for systems without Shlwapi.
using System;
using System.Globalization;

sealed partial class DataFormattingService
{
    static string FormatDataSizeManaged (long byteSize, bool kiloBytes)
    {
        if (kiloBytes)
            return ((byteSize + 1023) / 1024).ToString ("#,0", CultureInfo.CurrentCulture) + " KB";
        if (byteSize < 1024)
            return byteSize.ToString (CultureInfo.CurrentCulture) + " bytes";
        var units = new[] { "KB", "MB", "GB", "TB", "PB", "EB" };
        var value = byteSize / 1024.0;
        var unit = 0;
        for (; value >= 1000 && unit < units.Length - 1; unit++)
            value /= 1024;
        var scale = value >= 100 ? 1 : value >= 10 ? 10 : 100;
        value = Math.Truncate (value * scale) / scale;
        return value.ToString (scale == 1 ? "0" : scale == 10 ? "0.0" : "0.00", CultureInfo.CurrentCulture) + " " + units[unit];
    }
}
