using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection
{
    /// <summary>
    /// Edit or create cloud connection UI service.
    /// </summary>
    public interface IEditOrCreateCloudConnectionUIService
    {
        /// <summary>
        /// Gets a provider for creating a new cloud connection.
        /// </summary>
        /// <param name="cloudTypeID">The cloud type for which to get a provider.</param>
        /// <returns>A provider.</returns>
        IEditOrCreateCloudConnectionUIProvider GetCreateCloudConnectionUIProvider(string cloudTypeID);

        /// <summary>
        /// Gets a provider for editing a cloud connection.
        /// </summary>
        /// <param name="item">The item for which to get a provider.</param>
        /// <returns>A provider.</returns>
        IEditOrCreateCloudConnectionUIProvider GetEditCloudConnectionUIProvider(ISolutionItem item);
    }
}
