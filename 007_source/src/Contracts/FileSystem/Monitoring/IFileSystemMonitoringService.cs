/*
 * Contract for file system notifications: a method that takes node change arguments, plus events
 * for node changes and for containers that became unavailable.
 */
using System;


namespace JalvaDor.Contracts.FileSystem.Monitoring
{
	public interface IFileSystemMonitoringService
	{
		void RaiseFileSystemNodeChangeEvent(FileSystemNodeChangedEventArgs e);

		event EventHandler<FileSystemNodeChangedEventArgs> FileSystemNodeChanged;
		event EventHandler<FileSystemContainerBecameUnavailableEventArgs> FileSystemContainerBecameUnavailable;
	}
}
