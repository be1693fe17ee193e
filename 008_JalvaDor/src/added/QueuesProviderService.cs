// Missing from the first commit: the queues counterpart of TablesProviderService (Service.cs), which 018's queue
// windows import as IQueuesProviderService and IQueuesContextInfoProviderService; it asks each exported factory in turn.
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;

namespace Services
{
    [Export(typeof(IQueuesProviderService))]
    [Export(typeof(IQueuesContextInfoProviderService))]
    sealed class QueuesProviderService :
        IQueuesProviderService,
        IQueuesContextInfoProviderService
    {
        [Import] IComponentCompositionService Locator;

        IQueuesProvider IQueuesProviderService.GetProvider(IProject project)
        {
            foreach (var f in Locator.ResolveAll<IQueuesProviderFactory>())
            {
                if (f.TryGetProvider(project, out IQueuesProvider provider))
                    return provider;
            }

            throw new Exception("No queues provider for connection " + project.ID);
        }

        IQueuesContextInfoProvider IQueuesContextInfoProviderService.GetProvider(IProject project)
        {
            foreach (var f in Locator.ResolveAll<IQueuesContextInfoProviderFactory>())
            {
                if (f.TryGetProvider(project, out IQueuesContextInfoProvider provider))
                    return provider;
            }

            throw new Exception("No queues context information provider for connection " + project.ID);
        }
    }
}
