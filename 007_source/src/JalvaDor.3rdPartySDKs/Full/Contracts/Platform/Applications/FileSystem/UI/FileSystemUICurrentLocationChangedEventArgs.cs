/*
 * Event data that pairs the previous location ID with the new one as two settable strings, both
 * null unless whoever raises the event assigns them.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
	public class FileSystemUICurrentLocationChangedEventArgs : EventArgs
	{
		private string _oldLocationID;
		private string _newLocationID;

		public FileSystemUICurrentLocationChangedEventArgs()
		{
		}

		public string OldLocationID
		{
			get { return _oldLocationID; }
			set { _oldLocationID = value; }
		}

		public string NewLocationID
		{
			get { return _newLocationID; }
			set { _newLocationID = value; }
		}
	}
}
