/*
 * Resolves the UI support provider for a connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemUiSupportService
    {
        IFileSystemUiSupportProvider GetProvider(string connectionString);
    }
}
