namespace JalvaDor.Contracts.Cloud.Folder.UI
{
    /// <summary>
    /// Provides the means to add UI elements to the cloud explorer.
    /// </summary>
    public interface IFolderCloudExplorerUIService
    {
        /// <summary>
        /// Gets the image associated with the folder.
        /// </summary>
        object CloudExplorerFolderImage { get; }
    }
}
