/*
 * Kind of uniform bulk operation: Copy is 0 and Move is 1.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public enum UniformBulkOperationType
    {
        Copy,
        Move
    }
}
