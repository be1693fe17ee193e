/*
 * Event data naming the location whose files finished loading.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.UI
{
	public class FilesLoadingCompleteEventArgs : EventArgs
	{
		public string LocationId { get; set; }
	}
}
