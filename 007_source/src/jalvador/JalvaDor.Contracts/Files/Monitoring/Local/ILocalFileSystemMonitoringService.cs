using System;

namespace JalvaDor.Contracts.Files.Monitoring.Local
{
    /// <summary>
    /// The local file system monitoring service interface.
    /// </summary>
    public interface ILocalFileSystemMonitoringService
    {
        /// <summary>
        /// Gets a value indicating whether the monitoring service is started.
        /// </summary>
        bool IsStarted { get; }


        /// <summary>
        /// Occurs when a monitoring event (e.g. new file arrived).
        /// </summary>
        event EventHandler<LocalFileSystemMonitoringEventArgs> EventArrived;
    }

    /// <summary>
    /// Local file system monitoring event type.
    /// </summary>
    public enum LocalFileSystemMonitoringEventType
    {
        /// <summary>
        /// Indicates a service start event.
        /// </summary>
        ServiceStarted,

        /// <summary>
        /// Indicates file or directory creation event.
        /// </summary>
        Created,

        /// <summary>
        /// Indicates file or directory deletion event.
        /// </summary>
        Deleted,

        /// <summary>
        /// Indicates file or directory rename event.
        /// </summary>
        Renamed,

        /// <summary>
        /// Indicates file or directory change event.
        /// </summary>
        Changed,

        /// <summary>
        /// Indicates drive added event.
        /// </summary>
        DriveAdded,

        /// <summary>
        /// Indicates drive removal event.
        /// </summary>
        DriveRemoved,

        /// <summary>
        /// Indicates a removable media insertion.
        /// </summary>
        RemovableMediaInserted,

        /// <summary>
        /// Indicates a removable media ejection.
        /// </summary>
        RemovableMediaEjected
    }
}
