/*
 * Why a bulk file operation stopped; Cancelled implicitly equals 1.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public enum FileBulkOperationStopReason
    {
        Completed = 0,
        Cancelled
    }
}
