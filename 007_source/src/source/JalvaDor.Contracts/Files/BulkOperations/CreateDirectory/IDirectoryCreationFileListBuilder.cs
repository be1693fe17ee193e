using JalvaDor.Contracts.Files.BulkOperations;

namespace JalvaDor.Contracts.Files.BulkOperations.CreateDirectory
{
    /// <summary>
    /// Represents a provider of additional functionality for file bulk operations.
    /// </summary>
    public interface IDirectoryCreationFileListBuilder : IFileBulkOperationPreparationAgent
    {
		/// <summary>
        /// Gets or sets the operation parameters.
        /// </summary>
        DirectoryCreationParameters Parameters { get; set; }
	}
}
