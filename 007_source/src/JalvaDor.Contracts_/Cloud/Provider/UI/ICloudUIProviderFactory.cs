using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Provider.UI
{
    /// <summary>
    /// Cloud UI provider factory.
    /// </summary>
    public interface ICloudUIProviderFactory
    {
        /// <summary>
        /// Gets cloud UI provider.
        /// </summary>
        /// <param name="item">Item to get cloud provider for.</param>
        /// <param name="provider">Cloud UI provider. Is not <c>null</c> if this method succeds.</param>
        /// <returns><c>True</c> if a provider was successfully created, <c>False</c> otherwise.</returns>
        bool TryGetProvider(ISolutionItem item, out ICloudUIProvider provider);
    }
}
