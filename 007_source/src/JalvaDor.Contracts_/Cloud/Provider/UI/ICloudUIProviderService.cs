using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Provider.UI
{
    /// <summary>
    /// Provides an option to get a cloud UI provider.
    /// </summary>
    public interface ICloudUIProviderService
    {
        /// <summary>
        /// Gets a cloud UI provider for the specified item.
        /// </summary>
        ICloudUIProvider GetCloudUIProvider(ISolutionItem item);
    }
}
