/*
 * Adds a single public-link command to the file-system context menu for valid projects. The
 * factory keeps at most two providers, one for the secure service name and one for any other name.
 * It creates each lazily, composes it and stores it under a lock. A provider builds its menu group
 * on the first request and enables the command whenever any node is given. When the command runs,
 * it opens the public-link UI for the first selected node with CDN considered.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;

[Export(typeof(IFileSystemContextMenuServiceProviderFactory))]
internal sealed class FileSystemContextMenuProviderFactory : IFileSystemContextMenuServiceProviderFactory
{
	#region Private Fields

	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IAzureConnectionService cloudConnectionService = null;

	/// <summary>
	/// Once cached, a provider keeps the project and service name of the view that created it.
	/// </summary>
	private IFileSystemContextMenuServiceProvider provider = null;
	private IFileSystemContextMenuServiceProvider secureProvider = null;

	#endregion

	#region Public Methods

	public bool TryGetProvider(IFileSystemUI view, out IFileSystemContextMenuServiceProvider provider)
	{
		if (!cloudConnectionService.IsProjectValid(view.FileSystemProvider.Project))
		{
			provider = null;

			return false;
		}

		lock (this)
		{
			provider = IsSecure(view.FileSystemProvider.ServiceName) ? secureProvider : this.provider;
		}

		if (provider != null)
		{
			return true;
		}

		// The provider is built outside the lock. Two concurrent misses may each build one, and
		// the later store replaces the earlier, but both callers still get a usable provider.
		var innerProvider = new PublicLinkContextMenuProvider();

		// Imports are filled first so that publicLinkUIService is set before any command can run.
		compositionService.SatisfyImportsOnce(innerProvider);
		innerProvider.SetProject(view.FileSystemProvider.Project);
		innerProvider.SetServiceName(view.FileSystemProvider.ServiceName);

		provider = innerProvider;

		lock (this)
		{
			if (IsSecure(view.FileSystemProvider.ServiceName))
			{
				secureProvider = provider;
			}
			else
			{
				this.provider = provider;
			}
		}

		return true;
	}

	#region IContextMenuServiceProviderFactory

	public int Priority
	{
		get { return 0; }
	}

	#endregion

	#endregion

	#region Private Methods

	/// <summary>
	/// This is an exact, case-sensitive comparison with the secure service name.
	/// </summary>
	private static bool IsSecure(string serviceName)
	{
		return serviceName == AzureDefaults.SecureServiceName;
	}

	#endregion
}

internal sealed class PublicLinkContextMenuProvider : IFileSystemContextMenuServiceProvider
{
	#region Private Fields

	private IProject project;
	private string serviceName;
	private MenuItemCommand aboutCommand;
	private MenuItemGroup aboutGroup;
	private bool isInitialized = false;

	[Import]
	private IAzurePublicLinkUIService publicLinkUIService = null;

	#endregion

	#region Public Methods

	public IProject GetProject()
	{
		return project;
	}

	public void SetProject(IProject value)
	{
		project = value;
	}

	public string GetServiceName()
	{
		return serviceName;
	}

	public void SetServiceName(string value)
	{
		serviceName = value;
	}

	#region Private Methods

	private void InitializeMenuItemGroups()
	{
		aboutCommand = new MenuItemCommand()
		{
			Text = AzureTextResources.PublicLinkUI_Command,
			KeyGesture = new KeyGestureInfo()
			{
				Key = KeyGestureDefaults.PropertiesKey,
				Modifiers = KeyGestureDefaults.AlternateModifier,
			},
		};
		// The handler is subscribed once, because initialization runs only while isInitialized is
		// false.
		aboutCommand.Executed += AboutCommand_Executed;

		aboutGroup = new MenuItemGroup
		{
			Priority = 1,
			ItemCommands = new MenuItemCommand[]
				{
					aboutCommand,
				},
		};

		isInitialized = true;
	}

	/// <summary>
	/// The project comes from the menu's data context, while the service name is the one stored on
	/// this provider.
	/// </summary>
	private void EnterPublicLink(IProject project, string fileNodeID)
	{
		publicLinkUIService.ShowPublicLinkUI(new AzurePublicLinkRetrievalConfiguration()
			{
				Project = project,
				ServiceName = GetServiceName(),
				FileSystemNodeID = fileNodeID,
				ConsiderCdn = true,
			});
	}

	#endregion

	#region IContextMenuServiceProvider

	public MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] fileNodeIDs)
	{
		if (!isInitialized)
		{
			InitializeMenuItemGroups();
		}

		// The same command and group are returned on every call, so each request overwrites this
		// shared flag. An empty selection disables the command.
		aboutCommand.IsEnabled = fileNodeIDs.Length > 0;

		return new MenuItemGroup[]
				{
					aboutGroup,
				};
	}

	#endregion

	#region Event Handlers

	private void AboutCommand_Executed(
		object sender,
		MenuItemCommandExecutedEventArgs e
		)
	{
		// Only the first selected node is passed on.
		var dataContext = (FileSystemContextMenuCommandDataContext)((MenuItemCommand)sender).DataContext;

		EnterPublicLink(dataContext.Project, dataContext.FileNodeIDs[0]);
	}

	#endregion

	#endregion
}
