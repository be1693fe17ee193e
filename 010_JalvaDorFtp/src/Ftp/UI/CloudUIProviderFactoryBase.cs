/*
 * Hands out one UI provider per solution item ID. The provider is created and MEF-composed on the
 * first request for that ID, and the cached instance is returned afterwards. Dispose disposes each
 * cached provider that implements IDisposable and clears the cache.
 */
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using System;
using System.Collections.Generic;

abstract partial class CloudUIProviderFactoryBase : ICloudUIProviderFactory, IDisposable
{
    [System.ComponentModel.Composition.Import]
    private IComponentCompositionService CompositionService;

    /// <summary>
    /// Entries are keyed by solution item ID and live until Dispose.
    /// </summary>
    private Dictionary<Guid, ICloudUIProvider> m_Instances = new Dictionary<Guid, ICloudUIProvider>();

    public virtual bool TryGetProvider(ISolutionItem item, out ICloudUIProvider provider)
    {
        provider = null;

        if (!IsProjectSupported(item))
            return false;

        if (m_Instances.TryGetValue(item.ID, out provider))
            return true;

        provider = CreateFileSystemProvider(item);
        // Imports are satisfied before the provider is cached, so every cached instance is already
        // composed.
        CompositionService.SatisfyImportsOnce(provider);

        m_Instances[item.ID] = provider;
        return true;
    }

    public virtual void Dispose()
    {
        foreach (var i in m_Instances)
            DisposeOfVolatileObject(i.Value);

        m_Instances.Clear();
    }

    private void DisposeOfVolatileObject(object value)
    {
        var d = value as IDisposable;
        if (d != null)
            d.Dispose();
    }
}
