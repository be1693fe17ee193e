using System;

namespace JalvaDor.Contracts.FileSystem
{
    //This service provides event-based tools for tracking changes in 
    //file system nodes. All updates to specific file system nodes must
    //be conducted via this service.
    public interface IFileSystemMonitoringService
    {
        event EventHandler<FileSystemNodeChangedEventArgs> FileSystemNodeChanged; 
        void RaiseFileSystemNodeChangeEvent(FileSystemNodeChangedEventArgs e);


        event EventHandler<FileSystemContainerBecameUnavailableEventArgs> FileSystemContainerBecameUnavailable; 
    }
}
