/*
 * Event data carrying a message, with an IsCancelled flag that handlers can set.
 */
using System;

namespace JalvaDor.Contracts.Files.BulkOperations.Rename
{
	public class RenameFileListBuildingConfirmationRequiredEventArgs : EventArgs
	{
		public bool IsCancelled { get; set; }
		public string Message { get; set; }
	}
}
