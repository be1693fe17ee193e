/*
 * Tries to get a file system provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public interface IFileSystemProviderFactory
    {
		bool TryGetProvider(IProject project, string serviceName, out IFileSystemProvider provider);
	}
}
