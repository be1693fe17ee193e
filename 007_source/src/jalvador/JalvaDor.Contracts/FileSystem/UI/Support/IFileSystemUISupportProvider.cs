namespace JalvaDor.Contracts.FileSystem.UI.Support
{
    /// <summary>
    /// The file system UI support provider interface.
    /// </summary>
    public interface IFileSystemUISupportProvider
    {
        /// <summary>
        /// Gets the file system image.
        /// </summary>
        /// <value>
        /// The file system image.
        /// </value>
        object FileSystemImage { get; }
    }
}
