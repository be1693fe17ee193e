namespace JalvaDor.Contracts.Files.BulkOperations
{
    /// <summary>
    /// Defines possible error resolutions for file bulk operations.
    /// </summary>
    public enum FileBulkOperationErrorResolution
    {
        /// <summary>
        /// The error is not resolved.
        /// </summary>
        None,

        /// <summary>
        /// The error is resolved by canceling operation.
        /// </summary>
        Cancel,

        /// <summary>
        /// The error is resolved by retrying operation.
        /// </summary>
        Retry,

        /// <summary>
        /// The error is resolved by skipping failed operation.
        /// </summary>
        Skip,

        /// <summary>
        /// The error is resolved by skipping that failed operation and switching to "skip all" mode for the remaining operations.
        /// </summary>
        SkipAll
    }
}
