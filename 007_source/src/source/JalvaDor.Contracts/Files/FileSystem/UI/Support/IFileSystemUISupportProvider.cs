/*
 * Supplies an image object that represents a file system.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Support
{
    public interface IFileSystemUISupportProvider
    {
		object FileSystemImage { get; }
	}
}
