/*
 * Try-pattern factory for UI support providers, keyed by connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemUiSupportProviderFactory
    {
        bool TryGetProvider(string connectionString, out IFileSystemUiSupportProvider provider);
    }
}
