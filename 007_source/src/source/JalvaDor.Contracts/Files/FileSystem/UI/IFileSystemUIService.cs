/*
 * Returns a file system UI instance.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI
{
    public interface IFileSystemUIService
    {
		IFileSystemUI GetFileSystemUI();
	}
}
