/*
 * Directory-creation counterpart of the deletion list builder, with the same Parameters, Start,
 * Cancel, IsRunning and Stopped members.
 */
using System;
using JalvaDor.Contracts.FileBulkOperations;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IDirectoryCreationFileListBuilder
    {
        DirectoryCreationParameters Parameters { get; set; }
        void Start();
        void Cancel();
        Boolean IsRunning { get; }
        event EventHandler<DirectoryCreationFileListBuildingStopEventArgs> Stopped;
    }
}
