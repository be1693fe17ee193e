// Added: the base of GoogleCloudUIProviderFactory (missing from the first commit; each part has its own internal
// copy, as JalvaDor.Core.Windows and JalvaDor.Ftp do): one UI provider per connection, composed when first asked for.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

internal abstract class CloudUIProviderFactory : ICloudUIProviderFactory, IDisposable
{
    [Import]
    IComponentCompositionService m_CompositionService = null;

    readonly Dictionary<Guid, ICloudUIProvider> m_Providers = new Dictionary<Guid, ICloudUIProvider>();

    protected abstract bool SupportsProject(ISolutionItem project);

    protected abstract ICloudUIProvider CreateProvider(ISolutionItem project);

    public bool TryGetProvider(ISolutionItem item, out ICloudUIProvider provider)
    {
        provider = null;
        if (!SupportsProject(item))
            return false;
        lock (m_Providers)
        {
            if (!m_Providers.TryGetValue(item.ID, out provider))
            {
                provider = CreateProvider(item);
                m_CompositionService.SatisfyImportsOnce(provider);
                m_Providers[item.ID] = provider;
            }
        }
        return true;
    }

    public void Dispose()
    {
        foreach (var provider in m_Providers.Values)
            (provider as IDisposable)?.Dispose();
        m_Providers.Clear();
    }
}
