/*
 * Try-pattern lookup of the context-info provider for a project; false means no provider was
 * returned.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	public interface IFileSystemContextInfoProviderFactory
	{
		bool TryGetProvider(IProject project, out IFileSystemContextInfoProvider provider);
	}
}
