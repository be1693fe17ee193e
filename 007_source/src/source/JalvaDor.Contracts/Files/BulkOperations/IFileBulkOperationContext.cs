using JalvaDor.Contracts.Files.Operations;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    /// <summary>
    /// Represents a context interface for file bulk operations.
    /// </summary>
    public interface IFileBulkOperationContext
    {
        /// <summary>
        /// Gets or sets parameters of operation.
        /// </summary>
        FileBulkOperationParameters Parameters { get; set; }

        /// <summary>
        /// Must be called before the operation starts.
        /// </summary>
        void OnStart();

        /// <summary>
        /// Must be called before the every file operation.
        /// </summary>
        /// <param name="operation">A file operation parameters.</param>
        void OnBeforeOperation(FileOperationParameters operation);

        /// <summary>
        /// Must be called when the operation is cancelled.
        /// </summary>
        void OnCancel();

        /// <summary>
        /// Must be called when the operation is finished.
        /// </summary>
        void OnFinish();
    }
}
