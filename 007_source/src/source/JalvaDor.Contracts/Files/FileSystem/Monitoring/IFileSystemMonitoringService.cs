/*
 * Carries file system change notices. RaiseFileSystemNodeChangeEvent takes the same event data
 * type that FileSystemNodeChanged delivers, and a separate event reports containers that became
 * unavailable.
 */
using System;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.Monitoring
{
    public interface IFileSystemMonitoringService
    {
        void RaiseFileSystemNodeChangeEvent(FileSystemNodeChangedEventArgs e);

        event EventHandler<FileSystemNodeChangedEventArgs> FileSystemNodeChanged;

        event EventHandler<FileSystemContainerBecameUnavailableEventArgs> FileSystemContainerBecameUnavailable;
    }
}
