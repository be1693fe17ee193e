/*
 * Cancellable builder for rename file lists: it is configured through Parameters, begun with
 * Start, and raises ConfirmationRequired when it needs a confirmation and Stopped when it ends,
 * while IsRunning gives its state.
 */
using System;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IRenameFileListBuilder
    {
        RenameFileListBuilderParameters Parameters { get; set; }

        void Start();
        void Cancel();
        bool IsRunning { get; }

        event EventHandler<RenameFileListBuildingStopEventArgs> Stopped;
        event EventHandler<RenameFileListBuildingConfirmationRequiredEventArgs> ConfirmationRequired;
    }
}
