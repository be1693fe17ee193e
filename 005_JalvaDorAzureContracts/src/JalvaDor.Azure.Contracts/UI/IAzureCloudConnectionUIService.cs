namespace JalvaDor.Azure.Contracts.UI
{
    /// <summary>
    /// A service for using stuff in user interface related to Azure cloud connections.
    /// </summary>
    public interface IAzureCloudConnectionUIService
    {
        /// <summary>
        /// An object representing the cloud explorer connection image as used in UI.
        /// </summary>
        object CloudExplorerConnectionImage
        {
            get;
        }

        /// <summary>
        /// A reference to a file with an image used in UI as the cloud explorer connection image.
        /// </summary>
        string CloudExplorerConnectionIconReference
        {
            get;
        }

        /// <summary>
        /// An object representing the cloud explorer blob storage image as used in UI.
        /// </summary>
        object CloudExplorerBlobStorageImage
        {
            get;
        }

        /// <summary>
        /// An object representing the cloud explorer file storage image as used in UI.
        /// </summary>
        object CloudExplorerFileStorageImage
        {
            get;
        }

        /// <summary>
        /// An object representing the cloud explorer table storage image as used in UI.
        /// </summary>
        object CloudExplorerTableStorageImage
        {
            get;
        }

        /// <summary>
        /// An object representing the cloud explorer queue storage image as used in UI.
        /// </summary>
        object CloudExplorerQueueStorageImage
        {
            get;
        }
    }
}
