using System.Runtime.InteropServices;

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    };
}
