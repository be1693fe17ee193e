using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    /// <summary>
    /// Provides functionality for file bulk operation preparation phase.
    /// </summary>
    public interface IFileBulkOperationPreparationAgent
    {
        /// <summary>
        /// Starts the processing.
        /// </summary>
        void Start();

        /// <summary>
        /// Cancels the operation.
        /// </summary>
        void Cancel();

        bool IsRunning { get; }

        /// <summary>
        /// Occurs when the operation is stopped.
        /// </summary>
        event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

        /// <summary>
        /// Gets the type of the operation.
        /// </summary>
        FileBulkOperationType? OperationType { get; }
	}
}
