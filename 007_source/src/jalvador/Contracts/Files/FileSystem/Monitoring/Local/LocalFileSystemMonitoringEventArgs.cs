using System;

namespace JalvaDor.Contracts.Files.FileSystem.Monitoring.Local
{
	/// <summary>
	/// Represents a data relayed by local file system monitoring event.
	/// </summary>
	public class LocalFileSystemMonitoringEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether the monitoring event is related to file system node that is a file.
		/// </summary>
		public bool IsFile
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the path of file system node (file or folder) to which the event is related.
		/// For rename events represents the new path.
		/// </summary>
		public string /*!*/Path
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the folder path from which the file system node was left.
		/// Should be not empty for move operations and empty otherwise.
		/// </summary>
		public string OldPath
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the root drive on which the event occurred.
		/// </summary>
		public string DriveName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of local file system monitoring event.
		/// </summary>
		public LocalFileSystemMonitoringEventType EventType
		{
			get;
			set;
		}
	}
}
