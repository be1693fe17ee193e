/*
 * Event data holding the previous and new location IDs.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.UI
{
	public class FileSystemUICurrentLocationChangedEventArgs : EventArgs
	{
		public string OldLocationID { get; set; }
		public string NewLocationID { get; set; }
	}
}
