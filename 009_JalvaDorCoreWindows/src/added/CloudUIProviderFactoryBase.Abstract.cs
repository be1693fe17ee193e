// Added: the members CloudUIProviderFactoryBase.TryGetProvider calls, which its subclasses provide.
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;

abstract partial class CloudUIProviderFactoryBase
{
	protected abstract bool CanCreateProvider(ISolutionItem item);

	protected abstract ICloudUIProvider CreateProvider(ISolutionItem item);
}
