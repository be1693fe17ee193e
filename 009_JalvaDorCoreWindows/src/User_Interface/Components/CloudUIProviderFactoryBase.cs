using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

/// <summary>
/// Base implementation of a cloud UI provider factory.
/// </summary>
abstract partial class CloudUIProviderFactoryBase : ICloudUIProviderFactory, System.IDisposable
{
	[Import]
	private IComponentCompositionService m_CompositionService;

	private Dictionary<System.Guid, ICloudUIProvider> m_Providers = new Dictionary<System.Guid, ICloudUIProvider>();

	/// <summary>
	/// <para>
	/// Tries to get provider matching a given solution item.
	/// </para>
	/// </summary>
	/// <param name="item">The solution item to inspect.</param>
	/// <param name="provider">
	/// A variable to which an actual provider instance is written in case the operation succeeds.
	/// </param>
	/// <returns>
	/// <c>true</c> if a provider instance is found; otherwise, <c>false</c>.
	/// </returns>
	public virtual bool TryGetProvider(ISolutionItem item, out ICloudUIProvider provider)
	{
		provider = null;

		if (!CanCreateProvider(item))
			return false;

		if (m_Providers.TryGetValue(item.ID, out provider))
			return true;

		provider = CreateProvider(item);
		m_CompositionService.SatisfyImportsOnce(provider);

		m_Providers[item.ID] = provider;

		return true;
	}

	public virtual void Dispose()
	{
		foreach (var i in m_Providers)
			Dispose(i.Value);

		m_Providers.Clear();
	}

	private void Dispose(ICloudUIProvider provider)
	{
		if (provider is System.IDisposable d)
			d.Dispose();
	}
}
