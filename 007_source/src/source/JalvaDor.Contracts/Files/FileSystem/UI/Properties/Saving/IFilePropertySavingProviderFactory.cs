/*
 * Tries to get a property saving provider for a project and service name.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
    public interface IFilePropertySavingProviderFactory
	{
		bool TryGetProvider(IProject project, string serviceName, out IFilePropertySavingProvider provider);
	}
}
