/*
 * Runs one bulk file operation described by its parameters and context. Start begins it, Cancel
 * asks it to stop and IsRunning reports whether it is under way. Four events report progress,
 * errors, existing-file conflicts and the final stop.
 */
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public interface IFileBulkOperationAgent
    {
        IFileBulkOperationContext Context { get; }
        FileBulkOperationParameters Parameters { get; }
        void Start();
        void Cancel();
        bool IsRunning { get; }

        event EventHandler<FileBulkOperationProgressChangeEventArgs> ProgressChanged;
        event EventHandler<FileBulkOperationErrorEventArgs> ErrorOccured;
        event EventHandler<FileBulkOperationFileAlreadyExistsEventArgs> FileAlreadyExists;
        event EventHandler<FileBulkOperationStopEventArgs> Stopped;
    }
}
