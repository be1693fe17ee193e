/*
 * Read-only event data telling why a bulk-operation controller stopped: the phase it was in, the
 * reason, an optional exception and the operations finished by then.
 */
using JalvaDor.Contracts.Files.Operations;
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationControllerStopEventArgs
    {
        /// <summary>
        /// The exception and completed operations default to null, so readers must handle a null
        /// array as well as an empty one.
        /// </summary>
        public FileBulkOperationControllerStopEventArgs(FileBulkOperationControllerPhases phase, FileBulkOperationControllerStopReason reason, Exception errorException = null, FileOperationParameters[] completedOperations = null)
        {
            Phase = phase;
            Reason = reason;
            ErrorException = errorException;
            CompletedOperations = completedOperations;
        }

        public FileBulkOperationControllerPhases Phase { get; }
        public FileBulkOperationControllerStopReason Reason { get; }
        public Exception ErrorException { get; }
        public FileOperationParameters[] CompletedOperations { get; }
    }
}
