/*
 * Try-pattern contract yielding a directory-creation UI, typed as object, for the given
 * parameters.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IDirectoryCreationUiFactory
    {
        bool TryGetUI(DirectoryCreationParameters parameters, out object ui);
    }
}
