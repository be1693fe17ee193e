/*
 * Exported factory that gives each valid project one ContextMenuProvider, created on first request
 * and cached in a dictionary keyed by fileSystemUI.FileSystemProvider.Project. Later calls for the
 * same key return the cached provider, so several file-system views of one project share it.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using System.Collections.Generic;
using System.ComponentModel.Composition;

[Export(typeof(IFileSystemContextMenuServiceProviderFactory))]
internal sealed class FileSystemContextMenuServiceProviderFactory : IFileSystemContextMenuServiceProviderFactory
{
	[Import]
	private IComponentCompositionService _componentCompositionService;

	[Import]
	private IGoogleConnectionService _connectionService;

	/// <summary>
	/// Entries are only ever added, so a provider lives as long as this factory.
	/// </summary>
	private Dictionary<IProject, IFileSystemContextMenuServiceProvider> _providers;

	public FileSystemContextMenuServiceProviderFactory()
	{
		this._providers = new Dictionary<IProject, IFileSystemContextMenuServiceProvider>();
	}

	public bool TryGetProvider(IFileSystemUI fileSystemUI, out IFileSystemContextMenuServiceProvider fileSystemContextMenuServiceProvider)
	{
		if (!this._connectionService.IsProjectValid(fileSystemUI.FileSystemProvider.Project))
		{
			fileSystemContextMenuServiceProvider = null;
			return false;
		}
		// The lock makes lookup and insert one step, so concurrent first calls for a project
		// cannot both create a provider.
		lock (this._providers)
		{
			if (!this._providers.TryGetValue(fileSystemUI.FileSystemProvider.Project, out fileSystemContextMenuServiceProvider))
			{
				ContextMenuProvider contextMenuProvider = new ContextMenuProvider();
				contextMenuProvider.SetProject(fileSystemUI.FileSystemProvider.Project);
				fileSystemContextMenuServiceProvider = contextMenuProvider;
				this._componentCompositionService.SatisfyImportsOnce(fileSystemContextMenuServiceProvider);
				this._providers[fileSystemUI.FileSystemProvider.Project] = fileSystemContextMenuServiceProvider;
			}
		}
		return true;
	}

	public int Priority
	{
		get
		{
			return 0;
		}
	}
}
