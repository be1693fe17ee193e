/*
 * Event data for one local file system change: path, previous path, drive name and event type.
 */
using System;

namespace JalvaDor.Contracts.Files.Monitoring.Local
{
	public class LocalFileSystemMonitoringEventArgs : EventArgs
	{
		public string Path { get; set; }
		public string OldPath { get; set; }
		public string DriveName { get; set; }
		public LocalFileSystemMonitoringEventType EventType { get; set; }
	}
}
