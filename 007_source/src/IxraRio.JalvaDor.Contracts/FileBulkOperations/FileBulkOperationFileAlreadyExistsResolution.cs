/*
 * Possible responses when a bulk operation's target file already exists.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public enum FileBulkOperationFileAlreadyExistsResolution
    {
        None = 0,
        Overwrite = 1,
        OverwriteAll = 2,
        Skip  = 3,
        SkipAll = 4,
        Cancel = 5
    }
}
