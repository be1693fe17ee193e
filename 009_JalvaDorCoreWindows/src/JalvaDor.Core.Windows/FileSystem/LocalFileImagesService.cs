/*
 * Lazily reads an icon-group resource from a loaded module and yields its directory entries one at
 * a time; no Win32 call runs until enumeration starts, and a failed lookup produces an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.UI.Windows.Utilities;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;
using JalvaDor.UI.Windows.Utilities.Native.Types;
using JalvaDor.UI.Windows.Utilities.Win32;
using Buffer = System.Buffer;

sealed partial class LocalFileImagesService : ILocalFileImagesService, IDisposable
{
	static IEnumerable<GRPICONDIRENTRY> EnumerateIconDirectoryEntries(IntPtr moduleHandle, IntPtr grpIconResourceName, IntPtr resourceType)
	{
		// Each of the three lookup steps ends the sequence early on a zero result instead of
		// throwing.
		var hResInfo = Kernel32.FindResource(moduleHandle, grpIconResourceName, resourceType);
		if (hResInfo == IntPtr.Zero)
			yield break;

		var hResData = Kernel32.LoadResource(moduleHandle, hResInfo);
		if (hResData == IntPtr.Zero)
			yield break;

		var pResData = Kernel32.LockResource(hResData);
		if (pResData == IntPtr.Zero)
			yield break;

		// The header's wImageCount gives the entry count, and the entries are packed back to back
		// right after the header.
		var iconDir = (GRPICONDIR)Marshal.PtrToStructure(pResData, typeof(GRPICONDIR));

        // ReSharper disable once AssignNullToNotNullAttribute
        var pCurrentEntryData = IntPtr.Add(pResData, Marshal.SizeOf(typeof(GRPICONDIR)));
        for (ushort i = 0; i < iconDir.wImageCount; i++)
        {
            var entry = (GRPICONDIRENTRY)Marshal.PtrToStructure(pCurrentEntryData, typeof(GRPICONDIRENTRY));
            // With header size H and entry size E, the reads land at H, H+E, H+2E and so on.
            pCurrentEntryData = IntPtr.Add(pCurrentEntryData, Marshal.SizeOf(typeof(GRPICONDIRENTRY)));
            
			yield return entry;
        }
    }
}
