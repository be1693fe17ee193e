/*
 * Turns local paths, drives, file extensions and directories into PNG byte arrays of their Windows
 * shell icons, in a small or large size. Each public method narrows its input to a shell query:
 * file and drive icons pass through GetCachedImage, which keys a MemoryCache by size, path and
 * lookup mode, while generic extension and directory icons are also memoized in fields under their
 * own locks. Icons come either from SHGetFileInfo, with large ones read from the extra-large
 * system image list, or from the file's own icon resources. Native handles are wrapped in
 * IconHandle and destroyed once the icon has been encoded.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using System.Text;

using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;
using JalvaDor.UI.Windows.Utilities.Native.Types;

using Gapotchenko.FX;

#endregion

[Export(typeof(ILocalFileImagesService))]
sealed partial class LocalFileImagesService : ILocalFileImagesService, IDisposable
{
    #region Construction

    /// <summary>
    /// Sets the cache's memory-limit option through the name-value settings collection that
    /// MemoryCache reads at construction.
    /// </summary>
    public LocalFileImagesService()
    {
        var cacheOptions = new NameValueCollection();
        cacheOptions[nameof(MemoryCache.CacheMemoryLimit)] = "262144";
        cache = new MemoryCache("IconCache", cacheOptions);
    }

    /// <summary>
    /// After disposal, cache is null and GetCachedImage builds every image afresh instead of
    /// failing.
    /// </summary>
    public void Dispose()
    {
        if (cache is not null)
        {
            cache.Dispose();
            cache = null;
        }
    }

    #endregion

    #region ILocalFileImagesService Members

    /// <summary>
    /// Passes false, so the icon is extracted from the file's own resources rather than looked up
    /// by shell file type.
    /// </summary>
    public object ExtractImageFromFile(LocalFileImageType type, string filePath) => GetCachedImage(type, filePath, false);

    /// <summary>
    /// Drive roots such as "C:\" are trimmed to "C:", so both spellings share one cache key; the
    /// lookup goes through the shell by type.
    /// </summary>
    public object GetDriveImage(LocalFileImageType type, string driveName)
    {
        if (driveName.EndsWith(@":\"))
            driveName = driveName.TrimEnd('\\');
        return GetCachedImage(type, driveName, true);
    }

    public object GetImageAssociatedWithFileExtension(LocalFileImageType type, string extension)
    {
        // An empty extension gives the generic file icon, because GetShellIcon replaces an empty
        // path with a random dummy extension; the result is kept in a field so it is built once
        // per size.
        if (string.IsNullOrEmpty(extension))
        {
            lock (cacheLock)
            {
                switch (type)
                {
                    case LocalFileImageType.SmallIcon:
                        if (fileTypeIcon == null)
                            fileTypeIcon = GetCachedImage(type, extension, true);
                        return fileTypeIcon;

                    case LocalFileImageType.LargeIcon:
                        if (fileTypeLargeIcon == null)
                            fileTypeLargeIcon = GetCachedImage(type, extension, true);
                        return fileTypeLargeIcon;

                    default:
                        throw new NotSupportedException();
                }
            }
        }
        else
        {
            // A bare extension is normalized: "txt" becomes ".txt", while ".txt" is kept as is.
            if (!string.IsNullOrEmpty(extension) && extension[0] != '.')
                extension = "." + extension;
            return GetCachedImage(type, extension, true);
        }
    }

    /// <summary>
    /// The key joins the numeric size, the path and E (type lookup) or P (path extraction); drive
    /// "C:" looked up by type becomes "{(int)type}:C:E".
    /// </summary>
    byte[] GetCachedImage(LocalFileImageType type, string path, bool isFileType)
    {
        if (cache is null)
            return CreateImage(type, path, isFileType);

        var sb = new StringBuilder();
        sb.Append((int)type);
        sb.Append(':');
        sb.Append(path);
        sb.Append(':');
        sb.Append(isFileType ? 'E' : 'P');
        var key = sb.ToString();

        var data = cache[key];
        {
            var r = data as Byte[];
            if (r is not null)
                return r;
        }

        // A failed build is stored as DBNull, so later calls for the same key return null without
        // asking the shell again until the entry leaves the cache.
        if (Convert.IsDBNull(data))
            return null;

        {
            var r = CreateImage(type, path, isFileType);
            cache[key] = (object)r ?? DBNull.Value;
            return r;
        }
    }

    /// <summary>
    /// Any exception from the shell lookup or extraction is swallowed and turns into a null result,
    /// which GetCachedImage then records as a failure.
    /// </summary>
    byte[] CreateImage(LocalFileImageType type, string path, bool isFileType)
    {
        var kind = type switch
        {
            LocalFileImageType.SmallIcon => ShellIconKind.Small,
            LocalFileImageType.LargeIcon => ShellIconKind.Large,
            _ => throw new NotSupportedException(),
        };
        IconHandle icon = null;
        try
        {
            try
            {
                if (isFileType)
                    icon = GetShellIcon(path, kind);
                else
                    icon = ExtractFirstIcon(path, 0, kind);
            }
            catch
            {
            }
            if (icon is null)
                return null;
            // The icon is encoded before the finally block destroys its native handle.
            return ConvertIconToPng((Icon)icon);
        }
        finally
        {
            icon?.Dispose();
        }
    }

    byte[] ConvertIconToPng(Icon icon)
    {
        using var st = new MemoryStream();
        using var bitmap = icon.ToBitmap();
        bitmap.Save(st, ImageFormat.Png);
        return st.ToArray();
    }

    IconHandle GetShellIcon(string path, ShellIconKind kind)
    {
        // A random extension that no program is registered for makes the shell return its default
        // file icon.
        if (string.IsNullOrEmpty(path))
            path = "." + Guid.NewGuid().ToString("N"); // a dummy extension

        SHFILEINFO shinfo = new SHFILEINFO();
        // SHGFI_USEFILEATTRIBUTES lets the shell answer from the name alone, so the path need not
        // exist on disk.
        FileInfoFlags flags = FileInfoFlags.SHGFI_USEFILEATTRIBUTES;

        // Small icons are returned directly as an icon handle; large ones only need the system
        // image-list index, which is read from the extra-large list below.
        if (kind == ShellIconKind.Small)
            flags |= FileInfoFlags.SHGFI_ICON | FileInfoFlags.SHGFI_SMALLICON;
        else
            flags |= FileInfoFlags.SHGFI_SYSICONINDEX;

        IntPtr hImgSmall = Shell32.SHGetFileInfo(
            path,
            0,
            ref shinfo,
            Marshal.SizeOf<SHFILEINFO>(shinfo),
            flags);

        if (hImgSmall == IntPtr.Zero)
            throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());

        if (kind == ShellIconKind.Large)
            return GetImageListIcon(shinfo.iIcon, ImageListIconSize.ExtraLarge);

        return IconHandle.FromHandle(shinfo.hIcon);
    }

    /// <summary>
    /// Large icons are searched among the file's group-icon resources at the extra-large image-list
    /// size, and index is ignored for them; small icons come from ExtractIconEx at the given index.
    /// </summary>
    IconHandle ExtractFirstIcon(string path, int index, ShellIconKind kind)
    {
        if (kind == ShellIconKind.Large)
            return LoadIconFromLibrary(path, ImageListIconSize.ExtraLarge);

        var r = ExtractIcons(path, kind, index, 1);
        if (r.Count is 0)
            return null;
        return r[0];
    }

    List<IconHandle> ExtractIcons(
        string path,
        ShellIconKind size,
        int offset,
        int number)
    {
        // Only the list for the requested size is passed down; the other stays null so
        // ExtractIconEx gets no buffer for it.
        var result = new List<IconHandle>();

        switch (size)
        {
            case ShellIconKind.Small:
                ExtractIconHandles(path, null, result, offset, number);
                break;

            case ShellIconKind.Large:
                ExtractIconHandles(path, result, null, offset, number);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(size));
        }

        return result;
    }

    void ExtractIconHandles(
        string path,
        List<IconHandle> largeIconsList,
        List<IconHandle> smallIconsList,
        int offset,
        int number)
    {
        // Prepare buffers
        IntPtr[] largeIconsBuffer = null;
        IntPtr[] smallIconsBuffer = null;
        if (smallIconsList is not null)
            smallIconsBuffer = new IntPtr[number];
        if (largeIconsList is not null)
            largeIconsBuffer = new IntPtr[number];

        // If ExtractIconEx does not return exactly number icons, nothing is added and the caller
        // sees an empty list.
        if (Shell32.ExtractIconEx(path,
            offset,
            largeIconsBuffer,
            smallIconsBuffer,
            number) != number)
            return;

        if (smallIconsList is not null)
        {
            smallIconsList.Clear();
            foreach (var h in smallIconsBuffer)
                smallIconsList.Add(IconHandle.FromHandle(h));
        }

        if (largeIconsList is not null)
        {
            largeIconsList.Clear();
            foreach (var h in largeIconsBuffer)
                largeIconsList.Add(IconHandle.FromHandle(h));
        }
    }

    /// <summary>
    /// The module is loaded as a data file without resolving its imports, its group-icon resources
    /// are enumerated through immr.ProcessResource, and immr.Icon is read afterwards; an empty
    /// target size or a failed load returns null.
    /// </summary>
    IconHandle LoadIconFromLibrary(string path, ImageListIconSize sailSize)
    {
        var immr = new IconSearchResult();
        immr.IconSize = GetImageListIconSize(sailSize);
        if (immr.IconSize.IsEmpty)
            return null;

        var hlib = Kernel32.LoadLibraryEx(path, IntPtr.Zero, LoadLibraryFlags.DONT_RESOLVE_DLL_REFERENCES | LoadLibraryFlags.LOAD_LIBRARY_AS_DATAFILE);
        if (hlib == IntPtr.Zero)
            return null;

        immr.Icon = null;
        try
        {
            // Enumerate resources
            Kernel32.EnumResourceNames(hlib, ResourceTypes.RT_GROUP_ICON,
                (IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam) => immr.ProcessResource(hModule, lpszType, lpszName, lParam), IntPtr.Zero);
        }
        finally
        {
            // The library is freed even if enumeration throws.
            Kernel32.FreeLibrary(hlib);
        }

        return immr.Icon;
    }

    sealed partial class IconSearchResult
    {
        public Size IconSize;
        public IconHandle Icon;
    }

    /// <summary>
    /// Finds one RT_ICON resource by the ID in a group entry and builds an icon from its bytes,
    /// using the entry's width, height and byte size; any failed step returns null.
    /// </summary>
    static IconHandle LoadIconResource(IntPtr hModule, GRPICONDIRENTRY entry)
    {
        // Find resource
        var hrsrc = Kernel32.FindResource(hModule, entry.nID, (int)ResourceTypes.RT_ICON);
        if (hrsrc == IntPtr.Zero)
            return null;

        // Load resource
        var hLoadedResource = Kernel32.LoadResource(hModule, hrsrc);
        if (hLoadedResource == IntPtr.Zero)
            return null;

        var pLockedResource = Kernel32.LockResource(hLoadedResource);
        if (pLockedResource == IntPtr.Zero)
            return null;

        var hIcon = User32.CreateIconFromResourceEx(
            pLockedResource,
            entry.dwImageSize,
            true,
            0x00030000, // RES_ICON_ResourceVersion
            entry.bWidth,
            entry.bHeight,
            0);
        if (hIcon == IntPtr.Zero)
            return null;

        return IconHandle.FromHandle(hIcon);
    }

    /// <summary>
    /// Passes the directory attribute, so an empty path, swapped for a random name with
    /// USEFILEATTRIBUTES, yields the generic folder icon. A real path is queried as it exists on
    /// disk.
    /// </summary>
    IconHandle GetFileInfoIcon(string path, ShellIconKind kind, bool isOpen)
    {
        // Set up the appropriate settings for the function call
        FileInfoFlags flags = kind == ShellIconKind.Small ?
            FileInfoFlags.SHGFI_ICON :
            FileInfoFlags.SHGFI_SYSICONINDEX;

        if (string.IsNullOrEmpty(path))
        {
            path = "." + Guid.NewGuid().ToString("N");
            flags |= FileInfoFlags.SHGFI_USEFILEATTRIBUTES;
        }

        // The open flag selects the open-folder variant of the icon.
        if (isOpen)
            flags |= FileInfoFlags.SHGFI_OPENICON;

        if (kind == ShellIconKind.Small)
            flags |= FileInfoFlags.SHGFI_SMALLICON;

        SHFILEINFO shinfo;
        shinfo = default;

        if (Shell32.SHGetFileInfo(
            path,
            0x00000010, // FILE_ATTRIBUTE_DIRECTORY
            ref shinfo,
            Marshal.SizeOf<SHFILEINFO>(shinfo),
            flags) == IntPtr.Zero)
            throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());

        if (kind == ShellIconKind.Large)
            return GetImageListIcon(shinfo.iIcon, ImageListIconSize.ExtraLarge);

        return IconHandle.FromHandle(shinfo.hIcon);
    }

    /// <summary>
    /// The returned COM object must be released by the caller, as both callers do.
    /// </summary>
    IImageList GetSystemImageList(ImageListIconSize size)
    {
        IImageList iml = null;
        Guid guid = new Guid(IImageListGuid);  // Must be passed in as a reference

        Shell32.SHGetImageList(size, ref guid, ref iml);
        return iml;
    }

    /// <summary>
    /// Guarded by locking the dictionary itself.
    /// </summary>
    readonly Dictionary<ImageListIconSize, Size> iconSizes = new Dictionary<ImageListIconSize, System.Drawing.Size>();

    /// <summary>
    /// Gets the size of an icon from the IImageList.
    /// </summary>
    /// <param name="size">The requested size.</param>
    /// <returns>Returns the size.</returns>
    Size GetImageListIconSize(ImageListIconSize size)
    {
        // Get image list size is syscall-intensive process. Cache results to avoid overloading the system.

        lock (iconSizes)
        {
            if (iconSizes.TryGetValue(size, out var r))
                return r;

            // If no image list is available, r stays an empty Size and is cached too, so
            // LoadIconFromLibrary keeps returning null for that size.
            var iml = GetSystemImageList(size);

            if (iml is not null)
            {
                int cx = 0, cy = 0;
                iml.GetIconSize(ref cx, ref cy);
                Marshal.ReleaseComObject(iml);
                r.Width = cx;
                r.Height = cy;
            }

            iconSizes[size] = r;
            return r;
        }
    }

    IconHandle GetImageListIcon(int iIcon, ImageListIconSize sailSize)
    {
        var iml = GetSystemImageList(sailSize);

        if (iml is null)
            return null;

        IntPtr hIcon = IntPtr.Zero;
        iml.GetIcon(iIcon, 1, ref hIcon);
        // The COM image list is released right after use; only the icon handle outlives it.
        Marshal.ReleaseComObject(iml);

        if (hIcon == IntPtr.Zero)
            return null;

        return IconHandle.FromHandle(hIcon);
    }

    /// <summary>
    /// Generic folder icons, requested with an empty path, are built once per variant under
    /// directoryLock; icons for a real path are built on every call without caching.
    /// </summary>
    public object GetDirectoryImage(DirectoryImageType type, string directoryPath)
    {
        if (string.IsNullOrEmpty(directoryPath))
        {
            lock (directoryLock)
            {
                switch (type)
                {
                    case DirectoryImageType.SmallIconClosed:
                        if (directoryIcon == null)
                            directoryIcon = CreateDirectoryImage(type, null);
                        return directoryIcon;

                    case DirectoryImageType.SmallIconOpen:
                        if (openDirectoryIcon == null)
                            openDirectoryIcon = CreateDirectoryImage(type, null);
                        return openDirectoryIcon;

                    case DirectoryImageType.LargeIconClosed:
                        if (directoryLargeIcon == null)
                            directoryLargeIcon = CreateDirectoryImage(type, null);
                        return directoryLargeIcon;

                    case DirectoryImageType.LargeIconOpen:
                        if (openDirectoryLargeIcon == null)
                            openDirectoryLargeIcon = CreateDirectoryImage(type, null);
                        return openDirectoryLargeIcon;

                    default:
                        throw new NotSupportedException();
                }
            }
        }
        else
        {
            return CreateDirectoryImage(type, directoryPath);
        }
    }

    byte[] CreateDirectoryImage(DirectoryImageType type, string path)
    {
        // Each directory image type maps to a size and to whether the open-folder variant is
        // wanted.
        var (kind, isOpen) = type switch
        {
            DirectoryImageType.SmallIconOpen => (ShellIconKind.Small, true),
            DirectoryImageType.SmallIconClosed => (ShellIconKind.Small, false),
            DirectoryImageType.LargeIconOpen => (ShellIconKind.Large, true),
            DirectoryImageType.LargeIconClosed => (ShellIconKind.Large, false),
            _ => throw new NotSupportedException(),
        };
        IconHandle icon = null;
        try
        {
            try
            {
                icon = GetFileInfoIcon(path, kind, isOpen);
            }
            catch
            {
            }
            if (icon is null)
                return null;
            return ConvertIconToPng((Icon)icon);
        }
        finally
        {
            icon?.Dispose();
        }
    }

    #endregion

    enum ShellIconKind
    {
        Small,
        Large
    }

    sealed partial class IconHandle : IDisposable
    {
        readonly Icon icon;
        IntPtr handle;

        IconHandle(IntPtr handle)
        {
            icon = Icon.FromHandle(handle);
            this.handle = handle;
        }

        public static explicit operator Icon(IconHandle iconHandle) => iconHandle.ToIcon();

        public void Dispose()
        {
            if (handle == IntPtr.Zero)
                return;
            User32.DestroyIcon(handle);
            handle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Set to null on Dispose, after which images are no longer cached.
    /// </summary>
    MemoryCache cache;

    byte[] fileTypeIcon;
    byte[] fileTypeLargeIcon;
    readonly object cacheLock = new object();

    byte[] directoryIcon;
    byte[] openDirectoryIcon;
    byte[] directoryLargeIcon;
    byte[] openDirectoryLargeIcon;
    readonly object directoryLock = new object();
}
