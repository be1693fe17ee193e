namespace JalvaDor.Azure.Contracts.Support
{
    /// <summary>
    /// Defines a service for managing support for Azure cloud extension.
    /// </summary>
    public interface IAzureCloudSupportService
    {
        /// <summary>
        /// Gets the cloud type ID.
        /// </summary>
        string CloudTypeID
        {
            get;
        }
    }
}
