/*
 * Outcome values for a stopped file operation: Success is 0, Failure is 1 and Cancel is 2.
 */
namespace JalvaDor.Contracts.FileOperations
{
    public enum FileOperationStopReason
    {
        Success,
        Failure,
        Cancel
    }
}
