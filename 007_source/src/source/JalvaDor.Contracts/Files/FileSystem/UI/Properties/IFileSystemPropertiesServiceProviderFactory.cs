/*
 * Tries to get a properties provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties
{
    public interface IFileSystemPropertiesServiceProviderFactory
    {
		bool TryGetProvider(IProject project, string serviceName, out IFileSystemPropertiesServiceProvider provider);
	}
}
