// Added: the kernel32 declarations JalvaDor.Core.Windows calls (the first commit has none).
using System;
using System.Runtime.InteropServices;
using JalvaDor.UI.Windows.Utilities.Native.Constants;

namespace JalvaDor.UI.Windows.Utilities.Native
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, LoadLibraryFlags dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        public delegate bool EnumResNameProc(IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool EnumResourceNames(IntPtr hModule, IntPtr lpszType, EnumResNameProc lpEnumFunc, IntPtr lParam);

        public static bool EnumResourceNames(IntPtr hModule, ResourceTypes type, EnumResNameProc lpEnumFunc, IntPtr lParam) =>
            EnumResourceNames(hModule, (IntPtr)(int)type, lpEnumFunc, lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindResource(IntPtr hModule, IntPtr lpName, IntPtr lpType);

        public static IntPtr FindResource(IntPtr hModule, int id, int type) => FindResource(hModule, (IntPtr)id, (IntPtr)type);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LockResource(IntPtr hResData);
    }
}
