using JalvaDor.Contracts.Files.BulkOperations;

namespace JalvaDor.Contracts.Files.BulkOperations.Delete
{
    /// <summary>
    /// Represents a provider of additional functionality for file bulk operations.
    /// </summary>
    public interface IDeletionFileListBuilder : IFileBulkOperationPreparationAgent
    {
		/// <summary>
        /// Gets or sets the operation parameters.
        /// </summary>
		DeletionFileListBuilderParameters Parameters { get; set; }
	}
}
