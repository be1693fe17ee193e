/*
 * Opens a file node through the given provider.
 */
using JalvaDor.Contracts.FileSystem.Provider;

namespace JalvaDor.Contracts.FileSystem.Opening
{
	public interface IFileOpeningService
	{
		void OpenFile(IFileSystemProvider provider, string fileNodeID);
	}
}
