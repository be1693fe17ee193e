/*
 * Tries to create a UI object for directory creation parameters.
 */
namespace JalvaDor.Contracts.Files.BulkOperations.UI
{
    public interface IDirectoryCreationUIFactory
    {
		bool TryGetUI(CreateDirectory.DirectoryCreationParameters parameters, out object ui);
	}
}
