/*
 * Supplies Azure queue providers per project under two MEF contracts. CreateProvider gets a
 * provider from the Azure queues service only for projects the connection service accepts, and
 * returns null otherwise.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Queues;

[Export(typeof(IQueuesProviderFactory))]
[Export(typeof(IQueuesContextInfoProviderFactory))]
sealed class QueuesProviderFactory : ProviderCache<IQueuesProvider>, IQueuesProviderFactory, IQueuesContextInfoProviderFactory
{
    [Import]
    IAzureQueuesService AzureQueuesService;

    [Import]
    IAzureConnectionService AzureConnectionService;

    public QueuesProviderFactory()
    {
    }

    public bool TryGetProvider(IProject project, out IQueuesContextInfoProvider contextInfoProvider)
    {
        contextInfoProvider = null;
        if (base.TryGetProvider(project, out IQueuesProvider provider))
            contextInfoProvider = (IQueuesContextInfoProvider)provider;
        return contextInfoProvider != null;
    }

    protected override IQueuesProvider CreateProvider(IProject project, string projectProviderConfigurationFolderLocation)
    {
        return AzureConnectionService.IsProjectValid(project) ? AzureQueuesService.GetProvider(project) : null;
    }

    bool IQueuesProviderFactory.TryGetProvider(IProject project, out IQueuesProvider result) => base.TryGetProvider(project, out result);
}
