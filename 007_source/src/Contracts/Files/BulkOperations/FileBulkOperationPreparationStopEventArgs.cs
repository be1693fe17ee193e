/*
 * Outcome of a preparation run, read in order: the cancelled flag, then the error, then the
 * result.
 */
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationPreparationStopEventArgs : EventArgs
    {
        public bool IsCancelled { get; set; }
        public Exception ErrorException { get; set; }
        public FileBulkOperationParameters Result { get; set; }
    }
}
