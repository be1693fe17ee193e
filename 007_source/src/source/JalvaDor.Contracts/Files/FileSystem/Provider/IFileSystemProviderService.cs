/*
 * Returns the file system provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public interface IFileSystemProviderService
    {
		IFileSystemProvider GetProvider(IProject project, string serviceName);
	}
}
