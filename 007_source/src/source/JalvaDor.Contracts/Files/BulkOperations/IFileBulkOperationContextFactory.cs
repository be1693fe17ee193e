/*
 * Tries to build an operation context for given bulk operation parameters.
 */
namespace JalvaDor.Contracts.Files.BulkOperations
{
    public interface IFileBulkOperationContextFactory
    {
		bool TryGetContext(FileBulkOperationParameters parameters, out IFileBulkOperationContext context);
	}
}
