// Missing from the first commit: the shell's FILEDESCRIPTORW and FILEGROUPDESCRIPTORW (shlobj_core.h), read by
// DataObjectFileSource from the FileGroupDescriptorW format of virtual files dropped on the file views.
using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FILEDESCRIPTORW
    {
        public uint dwFlags;
        public Guid clsid;
        public int sizelcx;
        public int sizelcy;
        public POINT pointl;
        public uint dwFileAttributes;
        public FILETIME ftCreationTime;
        public FILETIME ftLastAccessTime;
        public FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
    }

    /// <summary>The count of descriptors, then the first of them (the others follow it in memory).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FILEGROUPDESCRIPTORW
    {
        public uint cItems;
        public FILEDESCRIPTORW fgd;
    }
}
