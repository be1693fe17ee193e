/*
 * Tries to get a UI support provider for a project.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Support
{
    public interface IFileSystemUISupportProviderFactory
    {
		bool TryGetProvider(IProject project, out IFileSystemUISupportProvider provider);
	}
}
