/*
 * Tries to get a context info provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.ContextInfo
{
    public interface IFileSystemContextInfoProviderFactory
    {
		bool TryGetProvider(IProject project, string serviceName, out IFileSystemContextInfoProvider provider);
	}
}
