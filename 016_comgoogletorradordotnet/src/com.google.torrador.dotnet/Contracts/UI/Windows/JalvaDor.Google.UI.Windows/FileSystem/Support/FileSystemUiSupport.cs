using JalvaDor.Contracts.Files.FileSystem.UI.Support;

/// <summary>
/// Contains support objects for Google Cloud file system.
/// </summary>
internal sealed class FileSystemUiSupport : IFileSystemUISupportProvider
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FileSystemUiSupport"/> class.
    /// </summary>
    public FileSystemUiSupport()
    {
    }

    /// <summary>
    /// Gets the file system image.
    /// </summary>
    public object FileSystemImage
    {
        get
        {
            return ResourceImages.GetFileSystemBitmap();
        }
    }
}
