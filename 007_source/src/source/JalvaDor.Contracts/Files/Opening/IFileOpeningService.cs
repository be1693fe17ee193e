/*
 * Opens a file node through the given file system provider.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.Opening
{
    public interface IFileOpeningService
    {
        void OpenFile(IFileSystemProvider provider, string fileNodeID);
    }
}
