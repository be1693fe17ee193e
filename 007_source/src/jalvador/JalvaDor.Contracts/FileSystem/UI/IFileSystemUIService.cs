namespace JalvaDor.Contracts.FileSystem.UI
{
    /// <summary>
    /// The file system UI service interface.
    /// </summary>
    public interface IFileSystemUIService
    {
        /// <summary>
        /// Gets a file system UI.
        /// </summary>
        /// <returns>The file system UI.</returns>
        IFileSystemUI GetFileSystemUI();
    }
}
