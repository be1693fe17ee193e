using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    /// <summary>
    /// Provides the controller of file bulk operation.
    /// </summary>
    public interface IFileBulkOperationController
    {
        /// <summary>
        /// Starts processing.
        /// </summary>
        void Start();

        /// <summary>
        /// Cancels processing.
        /// </summary>
        void Cancel();

        bool IsRunning { get; }

        /// <summary>
        /// Gets the current processing phase.
        /// </summary>
        FileBulkOperationControllerPhases Phase { get; }

        /// <summary>
        /// Occurs before changing of the processing phase.
        /// </summary>
        event EventHandler<FileBulkOperationControllerPhaseChangingEventArgs> PhaseChanging;

        /// <summary>
        /// Occurs after changing of the processing phase.
        /// </summary>
        event EventHandler PhaseChanged;

        /// <summary>
        /// Gets a processing agent for the preparation phase.
        /// </summary>
        /// <returns>A processing agent for the preparation phase.</returns>
        IFileBulkOperationPreparationAgent GetPreparationAgent();

        /// <summary>
        /// Gets a processing agent for the "operation" phase.
        /// </summary>
        /// <returns>A processing agent for the "operation" phase.</returns>
        IFileBulkOperationAgent GetOperationAgent();

        event EventHandler<FileBulkOperationControllerStopEventArgs> Stopped;
	}
}
