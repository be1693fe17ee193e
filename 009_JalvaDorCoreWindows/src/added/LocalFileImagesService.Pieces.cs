// Added: the pieces of LocalFileImagesService that the first commit lacks: the image-list interface ID, the icon
// handle's factory and conversion, and the search of an icon group for the image of the asked size.
using System;
using System.Drawing;
using System.Linq;

sealed partial class LocalFileImagesService
{
    const string IImageListGuid = "46EB5926-582E-4017-9FDF-E8998DAA0950";

    sealed partial class IconHandle
    {
        public static IconHandle FromHandle(IntPtr handle) => handle == IntPtr.Zero ? null : new IconHandle(handle);

        public Icon ToIcon() => icon;
    }

    sealed partial class IconSearchResult
    {
        /// <summary>Takes the first icon group's image nearest to the asked size; returns <c>false</c> to stop the enumeration.</summary>
        public bool ProcessResource(IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam)
        {
            var entries = EnumerateIconDirectoryEntries(hModule, lpszName, lpszType).ToList();
            if (entries.Count == 0)
                return true;
            var best = entries.OrderBy(e => Math.Abs((e.bWidth == 0 ? 256 : e.bWidth) - IconSize.Width)).ThenByDescending(e => e.wBitCount).First();
            Icon = LoadIconResource(hModule, best);
            return Icon == null;
        }
    }
}
