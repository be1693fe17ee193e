/*
 * Exports the local file images service via MEF. Its nested enumerator reads an icon-group
 * resource from a loaded module: it finds, loads and locks the resource, then reads the GRPICONDIR
 * header and the GRPICONDIRENTRY records stored right after it. The work is lazy and starts again
 * on every enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;
using JalvaDor.UI.Windows.Utilities.Native.Delegates;
using JalvaDor.UI.Windows.Utilities.Native.Types;
using JalvaDor.UI.Windows.Utilities.Types;
using JalvaDor.Contracts.FileSystem.Local.Images;
using System.ComponentModel.Composition;
using JalvaDor.UI.Windows.Utilities.Constants;
using JalvaDor.UI.Windows.Utilities.Extensions;

[Export( typeof( ILocalFileImagesService ) )]
internal sealed class LocalFileImagesService : ILocalFileImagesService, IDisposable
{
	#region Nested Types

	private sealed class IconEntryEnumerator : IEnumerable<GRPICONDIRENTRY>
	{
		/// <summary>
		/// Handle of the module that holds the resource. It is not freed here, and it must stay
		/// loaded while enumerating, because records are read straight from its memory.
		/// </summary>
		private readonly IntPtr library;
		private readonly IntPtr resourceId;
		private readonly IntPtr resourceType;

		public IconEntryEnumerator( IntPtr library, IntPtr resourceId, IntPtr resourceType )
		{
			this.library = library;
			this.resourceId = resourceId;
			this.resourceType = resourceType;
		}

		public IEnumerator<GRPICONDIRENTRY> GetEnumerator()
		{
			// Find the resource and load it
			var resourceInfo = Kernel32.FindResource( library, resourceId, resourceType );

			// If the find, load or lock step returns zero, the sequence is simply empty.
			if( resourceInfo == IntPtr.Zero )
				yield break;

			var resourceData = Kernel32.LoadResource( library, resourceInfo );

			if( resourceData == IntPtr.Zero )
				yield break;

			var resourceItem = Kernel32.LockResource( resourceData );

			if( resourceItem == IntPtr.Zero )
				yield break;

			// Read the IconDir portion
			var entry = (GRPICONDIR) Marshal.PtrToStructure( resourceItem, typeof ( GRPICONDIR ) );

			var entryPointer = IntPtr.Add( resourceItem, Marshal.SizeOf( typeof( GRPICONDIR ) ) );

			// With wImageCount 3, three records are read: at the header's size, then one and two
			// record sizes further on.
			for( var index = 0; index < entry.wImageCount; index++ )
			{
				// Read the structure array
				var item = (GRPICONDIRENTRY) Marshal.PtrToStructure( entryPointer, typeof( GRPICONDIRENTRY ) );

				entryPointer = IntPtr.Add( entryPointer, Marshal.SizeOf( typeof( GRPICONDIRENTRY ) ) );

				yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	#endregion
}
