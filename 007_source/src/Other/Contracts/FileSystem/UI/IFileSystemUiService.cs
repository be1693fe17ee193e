/*
 * Hands out a file system UI instance.
 */
namespace JalvaDor.Contracts.FileSystem.UI
{
    public interface IFileSystemUiService
    {
        IFileSystemUI GetFileSystemUi();
    }
}
