/*
 * Event data for the end of a bulk operation: why it stopped, any exception, and the operations
 * that had completed.
 */
using JalvaDor.Contracts.Files.Operations;
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationStopEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public FileBulkOperationStopReason Reason { get; set; }

        public FileOperationParameters[] CompletedOperations { get; set; }
    }
}
