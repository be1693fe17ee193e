using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Text;

using JalvaDor.Contracts.Data.Formatting;

/// <summary>
/// Provides formatting of data units.
/// </summary>
[Export (typeof (ISystemDataFormattingService))]
sealed class DataFormattingService : ISystemDataFormattingService
{
    public SystemDataFormattingCapabilities Capabilities => SystemDataFormattingCapabilities.DataSize;

    public string FormatDataSize (long byteSize, DataSizeFormat format)
    {
        var sb = new StringBuilder (50);
        var shortFormat = false;
        if (format == DataSizeFormat.ByteMetric && byteSize < 1024)
            shortFormat = true;

        if (shortFormat)
            ShlwapiNative.StrFormatKBSize (byteSize, sb, sb.Capacity);
        else
            ShlwapiNative.StrFormatByteSize (byteSize, sb, sb.Capacity);
        return sb.ToString ();
	}

	static class ShlwapiNative
	{
		[DllImport ("Shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern long StrFormatByteSize (long qdw, StringBuilder pszBuf, int cchBuf);

		[DllImport ("Shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern long StrFormatKBSize (long qdw, StringBuilder pszBuf, int cchBuf);
	}
}
