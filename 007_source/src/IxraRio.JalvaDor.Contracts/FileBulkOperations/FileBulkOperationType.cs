/*
 * Kinds of bulk file operation; their implicit values run from 0 to 4.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public enum FileBulkOperationType
    {
        Copy = 0,
        Move,
        Rename,
        Delete,
        CreateDirectory
    }
}
