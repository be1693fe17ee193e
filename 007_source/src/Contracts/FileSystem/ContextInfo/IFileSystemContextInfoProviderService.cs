/*
 * Returns the context-info provider for a given project directly, with no try-pattern result.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	public interface IFileSystemContextInfoProviderService
	{
		IFileSystemContextInfoProvider GetProvider(IProject project);
	}
}
