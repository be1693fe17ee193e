/*
 * Possible responses to an error hit during a bulk file operation.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public enum FileBulkOperationErrorResolution
    {
        None = 0,
        Cancel = 1,
        Retry = 2,
        Skip = 3,
        SkipAll = 4
    }
}
