/*
 * Try-pattern factory that gives the context info provider for a connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextInfoProviderFactory
    {
        bool TryGetFileSystemContextInfoProvider(string connectionString, out IFileSystemContextInfoProvider provider);
    }
}
