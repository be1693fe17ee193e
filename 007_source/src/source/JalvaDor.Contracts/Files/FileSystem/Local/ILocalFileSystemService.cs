/*
 * For the local file system, checks whether a project is valid and returns its provider and its
 * context info provider.
 */
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    public interface ILocalFileSystemService
    {
		bool IsProjectValid(IProject project);
		ILocalFileSystemProvider GetProvider();
		IFileSystemContextInfoProvider GetContextInfoProvider();
	}
}
