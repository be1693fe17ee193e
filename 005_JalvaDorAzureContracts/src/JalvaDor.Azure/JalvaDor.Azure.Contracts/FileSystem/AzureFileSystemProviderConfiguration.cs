/*
 * Carries a single settable connection string for configuring the file system provider.
 */
using JalvaDor.Azure.Contracts.FileSystem;
namespace JalvaDor.Azure.Contracts.FileSystem
{
    public class AzureFileSystemProviderConfiguration
    {
        public string ConnectionString { get; set; }
    }
}
