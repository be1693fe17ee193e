/*
 * Try-pattern factory that returns a properties provider for a connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemPropertiesServiceProviderFactory
    {
        bool TryGetProvider(string connectionString, out IFileSystemPropertiesServiceProvider provider);
    }
}
