/*
 * Caches one UI provider per solution item ID. A provider is created through CreateProvider only
 * for items that IsItemSupported accepts, and its imports are satisfied by the composition service
 * before it is stored. Dispose disposes every cached provider that implements IDisposable and then
 * empties the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;

internal abstract partial class CloudUIProviderFactoryBase : ICloudUIProviderFactory, IDisposable
{
    #region Private Members

    /// <summary>
    /// Must be supplied by composition before the first uncached TryGetProvider call, which
    /// dereferences it with the null-forgiving operator.
    /// </summary>
    [Import]
    private IComponentCompositionService? m_CompositionService;

    private Dictionary<Guid, ICloudUIProvider> m_Providers = new Dictionary<Guid, ICloudUIProvider>();

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudUIProviderFactoryBase"/> class.
    /// </summary>
    protected CloudUIProviderFactoryBase()
    {
    }

    #region ICloudUIProviderFactory

    /// <inheritdoc />
    public virtual bool TryGetProvider(ISolutionItem? solutionItem, out ICloudUIProvider? provider)
    {
        provider = null;
        if (!IsItemSupported(solutionItem))
            return false;

        //
        // First, try to get a cached instance.
        //
        if (m_Providers.TryGetValue(solutionItem!.ID, out provider))
            return true;

        //
        // Instantiate once and subsequently reuse the existing instance.
        //
        provider = CreateProvider(solutionItem);
        // Imports are satisfied before caching. If this throws, nothing is stored, and the next
        // call creates a fresh provider.
        m_CompositionService!.SatisfyImportsOnce(provider);
        m_Providers[solutionItem.ID] = provider;
        return true;
    }

    #endregion

    #region IDisposable Members

    /// <inheritdoc />
    public virtual void Dispose()
    {
        foreach (var i in m_Providers)
        {
            DisposeProvider(i.Value);
        }
        // The cache is cleared after the loop, because modifying a Dictionary during foreach
        // throws.
        m_Providers.Clear();
    }

    private void DisposeProvider(ICloudUIProvider provider)
    {
        // Providers that do not implement IDisposable are simply dropped from the cache.
        if (provider is IDisposable disposable)
            disposable.Dispose();
    }

    #endregion
}
