using System.Runtime.InteropServices;
using JalvaDor.UI.Windows.Utilities.Native.Constants;

namespace JalvaDor.UI.Windows.Utilities.Native
{
    public static class Gdi32
    {
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(SafeHandle hdc, DeviceCap nIndex);
    }
}

namespace JalvaDor.UI.Windows.Utilities.Native.Constants
{
    /// <summary>Indexes of GetDeviceCaps.</summary>
    public enum DeviceCap
    {
        LOGPIXELSX = 88,
        LOGPIXELSY = 90
    }
}
