/*
 * Reports whether local monitoring has started and delivers local events through EventArrived.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Monitoring.Local
{
    public interface ILocalFileSystemMonitoringService
    {
        bool IsStarted { get; }

        event EventHandler<LocalFileSystemMonitoringEventArgs> EventArrived;
    }
}
