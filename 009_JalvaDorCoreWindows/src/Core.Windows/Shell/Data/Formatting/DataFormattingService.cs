/*
 * Formats a byte count as display text through the Windows Shlwapi functions, which write into a
 * 50-character StringBuilder. If the native library cannot be loaded, FormatDataSizeManaged
 * produces the text instead, using the same short-format choice.
 */
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Text;

using JalvaDor.Contracts.Data.Formatting;

/// <summary>
/// Provides formatting of data units.
/// </summary>
[Export (typeof (ISystemDataFormattingService))]
sealed partial class DataFormattingService : ISystemDataFormattingService
{
    public SystemDataFormattingCapabilities Capabilities => SystemDataFormattingCapabilities.FormatDataSize;

    public string FormatDataSize (long byteSize, DataSizeFormat format)
    {
        var sb = new StringBuilder (50);
        var shortFormat = false;
        // With StartFromKB, sizes below 1024 bytes go to the KB formatter, so 500 bytes is shown
        // in KB, while 2048 bytes still uses the byte formatter.
        if (format == DataSizeFormat.StartFromKB && byteSize < 1024)
            shortFormat = true;

        try
        {
        if (shortFormat)
            ShlwapiNative.StrFormatKBSize (byteSize, sb, sb.Capacity);
        else
            ShlwapiNative.StrFormatByteSize (byteSize, sb, sb.Capacity);
        }
        catch (System.DllNotFoundException) // no Shlwapi (Mono on Linux)
        {
            return FormatDataSizeManaged (byteSize, shortFormat);
        }
        return sb.ToString ();
	}

	/// <summary>
	/// Both imports pass the buffer capacity as its length in characters, with Unicode marshalling.
	/// </summary>
	static class ShlwapiNative
	{
		[DllImport ("Shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern long StrFormatByteSize (long qdw, StringBuilder pszBuf, int cchBuf);

		[DllImport ("Shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern long StrFormatKBSize (long qdw, StringBuilder pszBuf, int cchBuf);
	}
}
