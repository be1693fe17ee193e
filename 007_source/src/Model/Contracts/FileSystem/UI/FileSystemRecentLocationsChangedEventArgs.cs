/*
 * Event data carrying the ID of the project whose recent locations changed, set once in the
 * constructor.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.UI
{
	public class FileSystemRecentLocationsChangedEventArgs : EventArgs
	{
		public FileSystemRecentLocationsChangedEventArgs(string projectID)
		{
			this.ProjectID = projectID;
		}

		public string ProjectID { get; }
	}
}
