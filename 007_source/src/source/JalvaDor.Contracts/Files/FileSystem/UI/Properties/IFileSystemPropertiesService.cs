/*
 * Opens property editing for nodes of a project and service, and clears it, optionally after a
 * delay that defaults to 500 milliseconds.
 */
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties
{
    public interface IFileSystemPropertiesService
    {
		void EditProperties(IProject project, string serviceName, string[] fileSystemNodeIDs, string sourceID = null);
		void Clear(string sourceID = null, bool delay = false, int millisecondsDelay = 500);
	}
}
