/*
 * Kinds of local monitoring event: service start, node changes, and drive or removable media
 * changes.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Monitoring.Local
{
    public enum LocalFileSystemMonitoringEventType
    {
		ServiceStarted,
		Created,
		Deleted,
		Renamed,
		Changed,
		DriveAdded,
		DriveRemoved,
		RemovableMediaInserted,
		RemovableMediaEjected
	}
}
