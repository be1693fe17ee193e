/*
 * Contract for one cancellable file operation: it is configured through Parameters, begun with
 * Start and stopped early with Cancel, while IsRunning gives its state and the ProgressChanged and
 * Stopped events report progress and the end.
 */
using System;

namespace JalvaDor.Contracts.FileOperations
{
    public interface IFileOperationAgent
    {
        FileOperationParameters Parameters { get; set; }

        void Start();
        void Cancel();
        bool IsRunning { get; }

        event EventHandler<FileOperationStopEventArgs> Stopped;
        event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;
    }
}
