/*
 * Exported under two factory interfaces, it hands out table providers cached by ProviderCache. A
 * provider is created only for projects the connection service accepts. The context-info lookup
 * returns the same cached provider, viewed through the other interface.
 */
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Tables;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;
using System.ComponentModel.Composition;

[Export(typeof(ITablesProviderFactory))]
[Export(typeof(ITablesContextInfoProviderFactory))]
sealed class TablesProviderFactory : ProviderCache<ITablesProvider>, ITablesProviderFactory, ITablesContextInfoProviderFactory
{
	[Import]
	IAzureTablesService m_Service;

	[Import]
	IAzureConnectionService m_ConnectionService;

	public bool TryGetProvider(IProject project, out ITablesContextInfoProvider provider)
	{
		provider = default;

		// The hard cast throws if a cached provider lacks the context-info interface.
		if (base.TryGetProvider(project, out ITablesProvider provider2))
			provider = (ITablesContextInfoProvider)provider2;

		return provider != null;
	}

	protected override ITablesProvider CreateProvider(IProject project, string key)
	{
		// Invalid projects get null instead of a provider from the tables service.
		if (!m_ConnectionService.IsProjectValid(project))
			return null;

		return m_Service.GetProvider(project);
	}

	bool ITablesProviderFactory.TryGetProvider(IProject project, out ITablesProvider provider) =>
		base.TryGetProvider(project, out provider);
}
