/*
 * Hook contract for a bulk operation, configured through Parameters, with calls named for the
 * start, the moment before each single operation, cancellation and the finish.
 */
using JalvaDor.Contracts.FileOperations;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IFileBulkOperationContext
    {
        FileBulkOperationParameters Parameters { get; set; }

        void OnStart();
        void OnBeforeOperation(FileOperationParameters operation);
        void OnCancel();
        void OnFinish();
    }
}
