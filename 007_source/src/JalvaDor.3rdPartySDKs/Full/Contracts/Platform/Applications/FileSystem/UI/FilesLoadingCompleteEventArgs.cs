/*
 * Event data with one settable location ID string, which is null until assigned.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
	public class FilesLoadingCompleteEventArgs : EventArgs
	{
		private string _locationId;
		public FilesLoadingCompleteEventArgs()
		{
		}

		public string LocationId
		{
			get { return _locationId; }
			set { _locationId = value; }
		}
	}
}
