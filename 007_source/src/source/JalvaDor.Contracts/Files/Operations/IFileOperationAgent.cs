/*
 * Runs one file operation from settable parameters. Start, Cancel and IsRunning control it, and
 * events report progress and the stop.
 */
using System;

namespace JalvaDor.Contracts.Files.Operations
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
