// Missing from the first commit: the members CloudUIProviderFactoryBase (AzureFileSystemUIProviderFactory.cs) calls
// and its derived factory (AzureCloudUIProviderFactory) overrides.
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;

abstract partial class CloudUIProviderFactoryBase
{
    protected abstract bool IsItemSupported(ISolutionItem item);

    protected abstract ICloudUIProvider CreateProvider(ISolutionItem item);
}
