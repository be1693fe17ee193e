// Added: the shell32 declarations and the image-list COM interface JalvaDor.Core.Windows calls (icons).
using System;
using System.Runtime.InteropServices;
using JalvaDor.UI.Windows.Utilities.Native.Constants;
using JalvaDor.UI.Windows.Utilities.Native.Types;

namespace JalvaDor.UI.Windows.Utilities.Native
{
    public static class Shell32
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, FileInfoFlags uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        [DllImport("shell32.dll", EntryPoint = "#727")]
        public static extern int SHGetImageList(ImageListIconSize iImageList, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] ref IImageList ppv);
    }

    /// <summary>The system image list (IImageList), declared up to the last method called.</summary>
    [ComImport, Guid("46EB5926-582E-4017-9FDF-E8998DAA0950"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImageList
    {
        [PreserveSig] int Add(IntPtr hbmImage, IntPtr hbmMask, ref int pi);
        [PreserveSig] int ReplaceIcon(int i, IntPtr hicon, ref int pi);
        [PreserveSig] int SetOverlayImage(int iImage, int iOverlay);
        [PreserveSig] int Replace(int i, IntPtr hbmImage, IntPtr hbmMask);
        [PreserveSig] int AddMasked(IntPtr hbmImage, int crMask, ref int pi);
        [PreserveSig] int Draw(IntPtr pimldp);
        [PreserveSig] int Remove(int i);
        [PreserveSig] int GetIcon(int i, int flags, ref IntPtr picon);
        [PreserveSig] int GetImageInfo(int i, IntPtr pImageInfo);
        [PreserveSig] int Copy(int iDst, IntPtr punkSrc, int iSrc, int uFlags);
        [PreserveSig] int Merge(int i1, IntPtr punk2, int i2, int dx, int dy, ref Guid riid, ref IntPtr ppv);
        [PreserveSig] int Clone(ref Guid riid, ref IntPtr ppv);
        [PreserveSig] int GetImageRect(int i, IntPtr prc);
        [PreserveSig] int GetIconSize(ref int cx, ref int cy);
    }
}

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
    }

    /// <summary>The header of an RT_GROUP_ICON resource.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct GRPICONDIR
    {
        public ushort idReserved;
        public ushort idType;
        public ushort wImageCount;
    }

    /// <summary>One icon image of an RT_GROUP_ICON resource.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct GRPICONDIRENTRY
    {
        public byte bWidth;
        public byte bHeight;
        public byte bColorCount;
        public byte bReserved;
        public ushort wPlanes;
        public ushort wBitCount;
        public uint dwImageSize;
        public ushort nID;
    }
}

namespace JalvaDor.UI.Windows.Utilities.Native.Constants
{
    [Flags]
    public enum FileInfoFlags : uint
    {
        SHGFI_SMALLICON = 0x1,
        SHGFI_OPENICON = 0x2,
        SHGFI_USEFILEATTRIBUTES = 0x10,
        SHGFI_ICON = 0x100,
        SHGFI_SYSICONINDEX = 0x4000
    }

    [Flags]
    public enum LoadLibraryFlags : uint
    {
        DONT_RESOLVE_DLL_REFERENCES = 0x1,
        LOAD_LIBRARY_AS_DATAFILE = 0x2
    }

    public enum ResourceTypes
    {
        RT_ICON = 3,
        RT_GROUP_ICON = 14
    }

    /// <summary>The system image lists (SHIL_*).</summary>
    public enum ImageListIconSize
    {
        ExtraLarge = 2
    }
}
