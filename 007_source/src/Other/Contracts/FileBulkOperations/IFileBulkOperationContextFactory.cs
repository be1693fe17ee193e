/*
 * Try-pattern contract yielding a bulk operation context for the given bulk parameters.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IFileBulkOperationContextFactory
    {
        bool TryGetContext(FileBulkOperationParameters parameters, out IFileBulkOperationContext context);
    }
}
