/*
 * Resolves the file system provider for a storage connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemProviderService
    {
        IFileSystemProvider GetFileSystemProvider(string connectionString);
    }
}
