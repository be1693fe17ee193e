using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection
{
    /// <summary>
    /// Edit or create cloud connection UI provider factory.
    /// </summary>
    public interface IEditOrCreateCloudConnectionUIProviderFactory
    {
        /// <summary>
        /// Gets the provider for creating a cloud connection.
        /// </summary>
        /// <param name="cloudTypeID">The cloud type for which to get a provider.</param>
        /// <param name="provider">Cloud UI provider. Is not <c>null</c> if this method succeds.</param>
        /// <returns>
        /// <c>true</c> if the provider exists for the specified cloud type;
        /// otherwise <c>false</c>.
        /// </returns>
        bool TryGetCreateCloudConnectionUIProvider(string cloudTypeID, out IEditOrCreateCloudConnectionUIProvider provider);

        /// <summary>
        /// Gets the provider for editing a cloud connection.
        /// </summary>
        /// <param name="item">The item for which to get a provider.</param>
        /// <param name="provider">The provider. Is not <c>null</c> if this method succeeds.</param>
        /// <returns>
        /// <c>true</c> if the provider exists for the specified item;
        /// otherwise <c>false</c>.
        /// </returns>
        bool TryGetEditCloudConnectionUIProvider(ISolutionItem item, out IEditOrCreateCloudConnectionUIProvider provider);
    }
}
