namespace JalvaDor.Azure.Contracts.UI
{
    /// <summary>
    /// A service for using stuff in user interface related to Azure file system objects.
    /// </summary>
    public interface IAzureFileSystemUIService
    {
        /// <summary>
        /// An object representing the small container image as used in UI.
        /// </summary>
        object ContainerSmallImage
        {
            get;
        }

        /// <summary>
        /// An object representing the big container image as used in UI.
        /// </summary>
        object ContainerLargeImage
        {
            get;
        }
    }
}
