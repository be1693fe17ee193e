/*
 * Try-pattern factory that produces a file system provider for a connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemProviderFactory
    {
        bool TryGetFileSystemProvider(string connectionString, out IFileSystemProvider provider);
    }
}
