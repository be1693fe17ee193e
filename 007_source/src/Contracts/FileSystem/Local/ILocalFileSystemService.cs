/*
 * Hands out the local file system provider and checks whether a project is valid for it.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.Local
{
    public interface ILocalFileSystemService
    {
        ILocalFileSystemProvider GetProvider();
        bool IsProjectValid(IProject project);
    }
}
