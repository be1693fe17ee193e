/*
 * Event data for a failed file operation: the exception, the operation and a fatal flag.
 * Resolution is settable, so a handler can write its answer back into the same object.
 */
using JalvaDor.Contracts.Files.Operations;
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public FileBulkOperationErrorResolution Resolution { get; set; }

        public FileOperationParameters Operation { get; set; }

        public bool IsFatal { get; set; }
    }
}
