/*
 * Returns the UI support provider for a project.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Support
{
    public interface IFileSystemUISupportService
    {
		IFileSystemUISupportProvider GetProvider(IProject project);
	}
}
