using JalvaDor.Contracts.Files.BulkOperations;

namespace JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove
{
	/// <summary>
    /// Represents a provider of additional functionality for file bulk operations.
    /// </summary>
    public interface IUniformCopyOrMoveFileListBuilder : IFileBulkOperationPreparationAgent
    {
		/// <summary>
        /// Gets or sets the operation parameters.
        /// </summary>
		UniformBulkCopyOrMoveParameters Parameters { get; set; }
	}
}
