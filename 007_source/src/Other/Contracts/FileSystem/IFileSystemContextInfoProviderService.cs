/*
 * Resolves the context info provider for a storage connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextInfoProviderService
    {
        IFileSystemContextInfoProvider GetFileSystemContextInfoProvider(string connectionString);
    }
}
