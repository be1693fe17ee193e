/*
 * Supplies a file system's image, typed as object, for UI display.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemUiSupportProvider
    {
        object FileSystemImage { get; }
    }
}
