namespace JalvaDor.Azure.Contracts.UI
{
    /// <summary>
    /// Represents a service for interacting with Azure support related stuff in user interface.
    /// </summary>
    public interface IAzureCloudSupportUIService
    {
        /// <summary>
        /// Gets an image representing the cloud.
        /// </summary>
        object CloudImage
        {
            get;
        }
    }
}
