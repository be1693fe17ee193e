using System;
using JalvaDor.Contracts.Files.BulkOperations;

namespace JalvaDor.Contracts.Files.BulkOperations.Rename
{
    /// <summary>
    /// Represents a provider of additional functionality for file bulk operations.
    /// </summary>
    public interface IRenameFileListBuilder : IFileBulkOperationPreparationAgent
    {
		/// <summary>
        /// Gets or sets the operation parameters.
        /// </summary>
		RenameFileListBuilderParameters Parameters { get; set; }

        event EventHandler<RenameFileListBuilderConfirmationEventArgs> ConfirmationRequired;
	}
}
