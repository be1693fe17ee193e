/*
 * Cancellable builder for uniform copy or move file lists: it is configured through Parameters,
 * begun with Start, and reports its end through Stopped.
 */
using System;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IUniformCopyOrMoveFileListBuilder
    {
        UniformBulkCopyOrMoveParameters Parameters { get; set; }

        void Start();
        void Cancel();
        bool IsRunning { get; }

        event EventHandler<UniformCopyOrMoveFileListBuildingStopEventArgs> Stopped;
    }
}
