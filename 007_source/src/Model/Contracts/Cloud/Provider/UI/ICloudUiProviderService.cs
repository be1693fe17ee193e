/*
 * Finds the cloud UI provider for a given solution item.
 */
using JalvaDor.Contracts.Projects;


namespace JalvaDor.Contracts.Cloud.Provider.UI
{
	public interface ICloudUiProviderService
	{
		ICloudUIProvider GetCloudUiProvider(ISolutionItem item);
	}
}
