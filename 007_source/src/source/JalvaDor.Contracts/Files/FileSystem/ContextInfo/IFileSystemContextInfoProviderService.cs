/*
 * Returns the context info provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.ContextInfo
{
    public interface IFileSystemContextInfoProviderService
    {
		IFileSystemContextInfoProvider GetProvider(IProject project, string serviceName);
	}
}
