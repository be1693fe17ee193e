/*
 * Mirrors the Win32 MINMAXINFO structure for marshalling; sequential layout keeps the fields in
 * native order.
 */
using System.Runtime.InteropServices;

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    };
}
