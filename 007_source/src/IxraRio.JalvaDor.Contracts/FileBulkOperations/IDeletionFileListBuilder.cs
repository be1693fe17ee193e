/*
 * Cancellable builder of a deletion file list: set Parameters, call Start, check IsRunning, and
 * receive the Stopped event.
 */
using System;
using JalvaDor.Contracts.FileBulkOperations;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IDeletionFileListBuilder
    {
        DeletionFileListBuilderParameters Parameters { get; set; }
        void Start();
        void Cancel();
        Boolean IsRunning { get; }
        event EventHandler<DeletionFileListBuildingStopEventArgs> Stopped; 
    }
}
