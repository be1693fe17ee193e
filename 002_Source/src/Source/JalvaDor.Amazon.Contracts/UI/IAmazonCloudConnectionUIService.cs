namespace JalvaDor.Amazon.Contracts.UI
{
    /// <summary>
    /// Represents a service for cloud connectivity UI enhancements.
    /// </summary>
    public interface IAmazonCloudConnectionUIService
    {
        /// <summary>
        /// Gets the image used for representing the connection.
        /// </summary>
        object CloudExplorerConnectionImage
        {
            get;
        }

        /// <summary>
        /// Gets the icon reference used for representing the bucket provider.
        /// </summary>
        string CloudExplorerConnectionIconReference
        {
            get;
        }

        /// <summary>
        /// Gets the image used for representing the blob store type of the connection.
        /// </summary>
        object CloudExplorerBlobStorageImage
        {
            get;
        }
    }
}
