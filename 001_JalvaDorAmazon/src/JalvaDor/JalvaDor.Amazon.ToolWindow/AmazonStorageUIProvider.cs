/*
 * Connects one project to a cloud explorer tree and to blob storage tool windows. AddUI saves a
 * baseline of the project state, builds a root node with one storage child, indexes both in
 * nodesByID, subscribes to tool window manager events and registers with the explorer, which then
 * reads nodes through GetChildNodeIDs and GetNodeByID. Storage node menu commands lead to
 * ConnectAsNode, which builds a two-pane file management UI the first time an entry is shown: the
 * project's Amazon provider on the left and the local file system on the right. ApplyItemChanges
 * compares the project with the saved baseline and renames or rebuilds open windows.
 * SetProjectItem must run before AddUI, because Project casts Item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaDor.Amazon.Contracts;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileManagementUI;
using JalvaDor.Contracts.FileSystem.Local;
using JalvaDor.Contracts.FileSystem.Provider;
using JalvaDor.Contracts.FileSystem.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Actions;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;

internal sealed partial class AmazonStorageUIProvider : ICloudUIProvider, ICloudExplorerNodeProvider, IDisposable
{
	/// <summary>
	/// The index starts empty with an initial capacity of 8, and it uses ordinal comparison, so
	/// node IDs match case-sensitively.
	/// </summary>
	public AmazonStorageUIProvider()
	{
		toolWindowEntries = new List<StorageToolWindow>();
		nodesByID = new Dictionary<string, ITreeCloudExplorerNode>(8, StringComparer.Ordinal);
	}

	public ISolutionItem Item
	{
		get { return selectedItem; }
	}

	/// <summary>
	/// Only IProject items are accepted, so the cast in Project always holds. Any other type, and
	/// also null, throws ArgumentException.
	/// </summary>
	public void SetProjectItem(ISolutionItem item)
	{
		if (!(item is IProject))
			throw new ArgumentException();
		selectedItem = item;
	}

	private IProject Project
	{
		get { return (IProject) Item; }
	}

	/// <summary>
	/// Rebuilds the tree from scratch. The index is cleared first because Dictionary.Add throws on
	/// a duplicate ID. toolWindowEntries is not cleared, so each call appends one more blob storage
	/// entry.
	/// </summary>
	private void SetupProviderNode()
	{
		nodesByID.Clear();

		rootNode = new CloudExplorerNode(Project, false);
		rootNode.SetID(CombineCloudProviderNodeID(StringLookup.Get(658120858)));
		rootNode.SetName(Project.Name);
		rootNode.SetProvider(this);
		rootNode.SetImageKey(images.CloudExplorerConnectionImage);
		nodesByID.Add(rootNode.ID, rootNode);

		// The three commands share one key and differ by ID and modifiers. The refresh command is
		// hidden, but its handler still reconnects.
		var storageBlobMenuCommand = new MenuItemCommand
		{
			Text = StringLookup.Get(658120845),
			IsDefault = true,
			ID = 1000,
			KeyGesture = new KeyGestureInfo
			{
				Key = StringLookup.Get(658120950)
			}
		};
		var connectAsMenuCommand = new MenuItemCommand
		{
			Text = StringLookup.Get(658120930),
			ID = 1001,
			KeyGesture = new KeyGestureInfo
			{
				Key = StringLookup.Get(658120950),
				Modifiers = StringLookup.Get(658120922),
			}
		};
		var refreshMenuCommand = new MenuItemCommand
		{
			Text = StringLookup.Get(658120902),
			ID = 1002,
			KeyGesture = new KeyGestureInfo
			{
				Key = StringLookup.Get(658120950),
				Modifiers = StringLookup.Get(658120747)
			},
			IsVisible = false
		};

		storageBlobMenuCommand.Executed += StorageBlobMenuCommandExecuted;
		connectAsMenuCommand.Executed += ConnectAsMenuCommandExecuted;
		refreshMenuCommand.Executed += RefreshMenuCommandExecuted;

		// The storage node carries the menu group and owns the tool window entries created for
		// blob storage.
		storageNode = new CloudExplorerNode(Project, true);
		storageNode.SetID(CombineCloudProviderNodeID(StringLookup.Get(658120729)));
		storageNode.SetName(StringLookup.Get(658120704));
		storageNode.SetProvider(this);
		storageNode.SetImageKey(images.CloudExplorerBlobStorageImage);
		storageNode.SetIsHideableVirtualNode(true);
		storageNode.SetItemCommands(
			new MenuItemGroup {Priority = 100, ItemCommands = new[] {storageBlobMenuCommand, connectAsMenuCommand, refreshMenuCommand}});

		// The root is indexed separately, because SetNodeChildRelationship indexes only the child.
		SetNodeChildRelationship(rootNode, storageNode);
		// An entry is created in advance so that ShowToolWindow has something to open before any
		// connection is made.
		var toolWindowInfo = new StorageToolWindow();
		toolWindowInfo.SetProviderNode(storageNode);
		toolWindowInfo.SetServiceType(AmazonStorageServiceType.BlobStorageService);
		toolWindowEntries.Add(toolWindowInfo);
	}

	private void StorageBlobMenuCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
	{
		ShowToolWindow(AmazonStorageServiceType.BlobStorageService);
	}

	private void ConnectAsMenuCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
	{
		ConnectAsNode(AmazonStorageServiceType.BlobStorageService, false);
	}

	private void RefreshMenuCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
	{
		ConnectAsNode(AmazonStorageServiceType.BlobStorageService, true);
	}

	/// <summary>
	/// Links the nodes in both directions and indexes the child. Dictionary.Add throws
	/// ArgumentException if the child's ID is already indexed.
	/// </summary>
	private void SetNodeChildRelationship(ITreeCloudExplorerNode parent, ITreeCloudExplorerNode child)
	{
		parent.Children.Add(child);
		child.Parent = parent;
		nodesByID.Add(child.ID, child);
	}

	/// <summary>
	/// The snapshot is taken first so ApplyItemChanges has a baseline to compare against. The tree
	/// is built before registration so the explorer's queries can find the nodes. A null provider
	/// registers under a null parent ID.
	/// </summary>
	public void AddUI(ICloudExplorerNode provider, bool ignoreExplorerNodeProvider = false)
	{
		SaveProjectState();
		SetupProviderNode();

		toolWindowManager.ToolWindowCloseRequested += ToolWindowCloseRequested;
		toolWindowManager.ToolWindowActivated += ToolWindowActivated;

		if (ignoreExplorerNodeProvider == false)
			cloudExplorer.AddNodeProvider(provider != null ? provider.ID : null, this);
	}

	/// <summary>
	/// Only BlobStorageService maps to a node; any other type throws. The method returns the first
	/// entry of that type that is not showing. If every entry is showing, it creates a new one, so
	/// the caller opens an additional window.
	/// </summary>
	private StorageToolWindow FindToolWindowUIInfo(AmazonStorageServiceType serviceType)
	{
		ITreeCloudExplorerNode serviceNode;
		switch (serviceType)
		{
			case AmazonStorageServiceType.BlobStorageService:
				serviceNode = storageNode;
				break;
			default:
				throw new IndexOutOfRangeException(StringLookup.Get(658120819));
		}
		var uiInfo =
			toolWindowEntries.Where(info => info.ServiceType == serviceType).FirstOrDefault(info => !info.IsShowingToolWindow) ??
			NewToolWindowInfoObject(serviceNode, serviceType);
		return uiInfo;
	}

	private StorageToolWindow NewToolWindowInfoObject(ITreeCloudExplorerNode serviceNode, AmazonStorageServiceType serviceType)
	{
		var newInfo = new StorageToolWindow();
		newInfo.SetProviderNode(serviceNode);
		newInfo.SetServiceType(serviceType);
		toolWindowEntries.Add(newInfo);
		return newInfo;
	}

	/// <summary>
	/// Windows that belong to no entry are ignored. The cast relies on FirstTimeConnectionSetup
	/// having already created the component object. An entry with any other service type throws.
	/// </summary>
	private void ToolWindowActivated(object sender, ToolWindowActivatedEventArgs e)
	{
		var info = toolWindowEntries.Where(toolWindowInfo => toolWindowInfo.IsActitiveToolWindow(e.ToolWindowID)).FirstOrDefault();
		if (info == null)
			return;
		var nodeType = info.ServiceType;
		if (nodeType == AmazonStorageServiceType.BlobStorageService)
		{
			var ui = (IFileManagementUI) info.ToolWindowComponentObject;
			ui.Focus();
			ui.UpdatePropertiesEditor();
		}
		else
			throw new IndexOutOfRangeException();
	}

	/// <summary>
	/// Only removes the window and clears its showing flag. The component object is kept, so
	/// reopening the window reuses it.
	/// </summary>
	private void ToolWindowCloseRequested(object sender, ToolWindowCloseRequestedEventArgs e)
	{
		var info = toolWindowEntries.Where(toolWindowInfo => toolWindowInfo.IsSameToolWindowID(e.ToolWindow.ID)).FirstOrDefault();
		if (info == null)
			return;
		CloseToolWindow(info);
	}

	private void ConnectAsNode(AmazonStorageServiceType serviceType, bool ignoreToolWindowAlreadyShowing)
	{
		var info = FindToolWindowUIInfo(serviceType);
		if (info == null)
			return;
		ConnectAsNode(info, null, ignoreToolWindowAlreadyShowing);
	}

	/// <summary>
	/// The window is added, and the positioning is applied, only when the window is not already
	/// showing. Passing true for ignoreToolWindowAlreadyShowing, as refresh does, skips
	/// MakeToolWindowVisible, so an open window is not brought to the front.
	/// </summary>
	private void ConnectAsNode(StorageToolWindow uiInfo, ToolWindowPositioningInfo? positioning, bool ignoreToolWindowAlreadyShowing)
	{
		FirstTimeConnectionSetup(uiInfo);
		if (uiInfo.IsShowingToolWindow == false)
		{
			toolWindowManager.AddToolWindow(uiInfo.ToolWindow);
			if (positioning != null)
				toolWindowManager.SetToolWindowPositioning(uiInfo.ToolWindow.ID, positioning.Value);
			uiInfo.SetIsShowingToolWindow(true);
		}
		if (ignoreToolWindowAlreadyShowing == false)
			toolWindowManager.MakeToolWindowVisible(uiInfo.ToolWindow.ID);
	}

	private static string CreateBucketNodeText(string bucketName)
	{
		return String.Format(StringLookup.Get(658120778), bucketName);
	}

	/// <summary>
	/// Returns early once a component object exists, so setup runs once per entry until
	/// ApplyItemChanges clears that object.
	/// </summary>
	private void FirstTimeConnectionSetup(StorageToolWindow uiInfo)
	{
		if (uiInfo.ToolWindowComponentObject != null)
			return;

		uiDispatcher.SetWaitCursor();

		IAmazonFileSystemProvider amzProvider = null;
		ILocalFileSystemProvider locProvider = null;
		IFileManagementUI ui = null;
		switch (uiInfo.ServiceType)
		{
			case AmazonStorageServiceType.BlobStorageService:
				amzProvider = amazonFileSystemFactory.GetProvider(Project);
				locProvider = localFileSystemFactory.GetProvider();
				ui = fileManagementFactory.GetFileManagementUI();
				ui.SettingsPrefix = Project.ID.ToString();
				uiInfo.SetToolWindowComponentObject(ui);
				uiInfo.SetFileSystemProvider(amzProvider);

				ui.LeftPanel.FileSystemUI.FileSystemProvider = amzProvider;
				ui.LeftPanel.FileSystemUI.DefaultLocationID = amzProvider.GetRootNodeID();
				ui.LeftPanel.FileSystemUI.SettingsPrefix = GetBlobStorageSettingsPrefix();
				// The lambda captures uiInfo, so every change of folder rechecks the toggle for
				// this entry only.
				ui.LeftPanel.FileSystemUI.CurrentLocationChanged += (sender, e) => UpdateDeletedObjectsToggle(uiInfo, e.CurrentFolderID);

				// Sets the toggle for the starting location before the user navigates.
				UpdateDeletedObjectsToggle(uiInfo, ui.LeftPanel.FileSystemUI.CurrentLocationID);

				ui.RightPanel.FileSystemUI.FileSystemProvider = locProvider;
				ui.RightPanel.FileSystemUI.DefaultLocationID = locProvider.GetRootNodeID();
				ui.RightPanel.FileSystemUI.SettingsPrefix = String.Format(StringLookup.Get(658120828), Project.ID);

				var externalProviderNode = new ConnectionTreeNode();
				// The post-increment gives each external node a distinct suffix: the first gets 0,
				// the next 1. The node is parented to the storage node's ID but is not added to
				// nodesByID.
				externalProviderNode.SetID(CombineCloudProviderNodeID(String.Format(StringLookup.Get(658120812), nodeCounter++)));
				externalProviderNode.SetProviderNodeID(ProviderNodeID);
				externalProviderNode.SetParentID(storageNode.ID);
				externalProviderNode.SetText(CreateBucketNodeText(Project.Name));
				externalProviderNode.SetImageKey(images.CloudExplorerConnectionImage);
				externalProviderNode.SetInternalUIObject(ui.UI);

				uiInfo.SetExternalRightPaneNode(externalProviderNode);
				break;
		}
	}

	/// <summary>
	/// Starts the asynchronous check and returns without waiting for it, so the event handler and
	/// setup continue right away.
	/// </summary>
	private void UpdateDeletedObjectsToggle(StorageToolWindow uiInfo, string locationID)
	{
		UpdateDeletedObjectsToggleAsync(uiInfo, locationID);
	}

	/// <summary>
	/// A location whose parent ID is null skips the versioning lookup, which leaves info null and
	/// removes the toggle. Otherwise the bucket's versioning is fetched on the thread pool, and any
	/// exception also leaves info null. For example, a Disabled bucket or a failed fetch removes
	/// the toggle, and any other status adds it.
	/// </summary>
	private async Task UpdateDeletedObjectsToggleAsync(StorageToolWindow uiInfo, string locationID)
	{
		AmazonBucketVersioningInfo info = null;
		var provider = (IAmazonFileSystemProvider) uiInfo.LeftFileSystemProvider;
		var ui = (IFileManagementUI) uiInfo.ToolWindowComponentObject;
		if (((IFileSystemProvider) provider).GetParentNodeID(locationID) != null)
		{
			var bucketID = provider.GetParentBucketID(locationID);
			try
			{
				info = await Task.Run(() => bucketVersioningProvider
					.GetBucketVersioning(((IFileSystemProvider) provider).Project, bucketID, true));
			}
			catch (Exception)
			{
			}
		}
		// The membership test keeps the action from being added twice or removed when it is
		// absent.
		var hasToolbarAction = uiInfo.DeletedObjectsToggleAction != null &&
		                       ui.LeftPanel.CustomToolbarActions.Contains(uiInfo.DeletedObjectsToggleAction);
		if (info == null || info.Status == AmazonBucketVersioningStatus.Disabled)
		{
			if (hasToolbarAction)
				uiDispatcher.Invoke(() => ui.LeftPanel.CustomToolbarActions.Remove(uiInfo.DeletedObjectsToggleAction));
		}
		else
		{
			if (hasToolbarAction == false)
			{
				SetupDeletedObjectsToggleAction(uiInfo);
				uiDispatcher.Invoke(() => ui.LeftPanel.CustomToolbarActions.Add(uiInfo.DeletedObjectsToggleAction));
			}
		}
	}

	/// <summary>
	/// Sorting true before false picks a showing window first, so the command brings an existing
	/// window forward. When none is showing, it reuses the first idle entry. It does nothing when
	/// there are no entries, as before AddUI.
	/// </summary>
	private void ShowToolWindow(AmazonStorageServiceType serviceType)
	{
		var uiInfo =
			toolWindowEntries.Where(info => info.ServiceType == serviceType)
				.OrderByDescending(info => info.IsShowingToolWindow)
				.FirstOrDefault();
		if (uiInfo != null)
			ConnectAsNode(uiInfo, null, false);
	}

	/// <summary>
	/// The prefix is scoped by project ID. The read and write methods below combine it with the
	/// same fixed name, so both address a single stored value.
	/// </summary>
	private string GetBlobStorageSettingsPrefix()
	{
		return String.Format(StringLookup.Get(658121123), Project.ID);
	}

	/// <summary>
	/// A missing value gives false, and so does an unparsable one, because TryParse sets ret to
	/// false on failure.
	/// </summary>
	private bool ReadBlobStorageDeletedObjectsShownSetting()
	{
		var ret = false;
		var valueString = settingsStore.GetValue(String.Format(StringLookup.Get(658121104), GetBlobStorageSettingsPrefix(), StringLookup.Get(658121118)));
		if (valueString != null)
			Boolean.TryParse(valueString, out ret);
		return ret;
	}

	private void WriteBlobStorageDeletedObjectsShownSetting(bool value)
	{
		settingsStore.SetValue(String.Format(StringLookup.Get(658121104), GetBlobStorageSettingsPrefix(), StringLookup.Get(658121118)), value.ToString());
	}

	/// <summary>
	/// Creates at most one action per entry. Its enabled state follows the left panel's CanRefresh,
	/// and it leaves the state unchanged while the panel or its file system UI is null.
	/// </summary>
	private void SetupDeletedObjectsToggleAction(StorageToolWindow uiInfo)
	{
		if (uiInfo.DeletedObjectsToggleAction != null)
			return;
		var ui = (IFileManagementUI)uiInfo.ToolWindowComponentObject;
		var action = new UIAction(actionParam =>
		{
			if (ui.LeftPanel == null)
				return;
			if (ui.LeftPanel.FileSystemUI == null)
				return;
			actionParam.IsEnabled = ui.LeftPanel.FileSystemUI.CanRefresh;
		});
		action.CanBeChecked = true;
		action.ToolTipText = StringLookup.Get(658121190);
		action.Image = actionImages.ShowDeletedObjectsButtonImage;
		uiInfo.SetDeleteObjectsToggleAction(action);
		// When checked, the left panel switches to DeletedObjectsDataProvider. When unchecked, the
		// alternative provider is set to null. Either way the choice is persisted and the panel
		// refreshes so the listing matches.
		uiInfo.DeletedObjectsToggleAction.CheckedChanged += delegate(object sender, EventArgs e)
		{
			WriteBlobStorageDeletedObjectsShownSetting(uiInfo.DeletedObjectsToggleAction.IsChecked);
			ui.LeftPanel.FileSystemUI.AlternativeDataProvider = 
				(IFileSystemUIDataProvider) (uiInfo.DeletedObjectsToggleAction.IsChecked ? uiInfo.DeletedObjectsDataProvider : null);
			ui.LeftPanel.FileSystemUI.Refresh();
			((UIAction) sender).UpdateState();
		};
	}

	/// <summary>
	/// Does nothing for an entry that is not showing, so RemoveUI and close events can call it for
	/// every entry.
	/// </summary>
	private void CloseToolWindow(StorageToolWindow uiInfo)
	{
		if (uiInfo.IsShowingToolWindow == false)
			return;
		toolWindowManager.RemoveToolWindow(uiInfo.ToolWindow.ID);
		uiInfo.SetIsShowingToolWindow(false);
	}

	/// <summary>
	/// Closes every window, unregisters from the explorer and unsubscribes. Component objects
	/// survive until Dispose.
	/// </summary>
	public void RemoveUI()
	{
		foreach (var toolWindowInfo in toolWindowEntries)
		{
			CloseToolWindow(toolWindowInfo);
		}
		cloudExplorer.RemoveNodeProvider(this);
		toolWindowManager.ToolWindowActivated -= ToolWindowActivated;
		toolWindowManager.ToolWindowCloseRequested -= ToolWindowCloseRequested;
	}

	/// <summary>
	/// Stores the name and one project property as the baseline that ApplyItemChanges compares
	/// against.
	/// </summary>
	private void SaveProjectState()
	{
		projectName = Project.Name;
		projectProperty = Project.GetProperty(StringLookup.Get(658121153));
	}

	/// <summary>
	/// Applies the new item, which throws if it is not an IProject, then compares it with the
	/// baseline. clearUIProjectState is always false.
	/// </summary>
	public void ApplyItemChanges(ISolutionItem item, out bool clearUIProjectState)
	{
		clearUIProjectState = false;

		SetProjectItem(item);

		// A rename only relabels the root node and the open windows.
		if (Project.Name.Equals(projectName, StringComparison.Ordinal) == false)
		{
			rootNode.SetName(Project.Name);
			cloudExplorer.RefreshNode(rootNode.ID);

			foreach (var uiInfo in toolWindowEntries)
			{
				if (uiInfo.IsShowingToolWindow == false)
					continue;
				uiInfo.ToolWindow.SetText(uiInfo.CreateToolWindowText(Project.Name, null));
				toolWindowManager.RefreshToolWindow(uiInfo.ToolWindow.ID);
			}
		}

		// A change to the property rebuilds every entry: its UI objects are discarded, and each
		// window that was open reopens at its previous position. Entries that were closed are left
		// to rebuild on their next connection.
		if (Project.GetProperty(StringLookup.Get(658121153)).Equals(projectProperty, StringComparison.Ordinal) == false)
		{
			ToolWindowPositioningInfo? positioning = null;
			foreach (var uiInfo in toolWindowEntries)
			{
				var isShowingTW = uiInfo.IsShowingToolWindow;
				if (isShowingTW)
				{
					positioning = toolWindowManager.GetToolWindowPositioning(uiInfo.ToolWindow.ID);
					CloseToolWindow(uiInfo);
				}
				uiInfo.SetExternalRightPaneNode(null);
				uiInfo.SetToolWindowComponentObject(null);
				uiInfo.SetDeleteObjectsToggleAction(null);

				if (isShowingTW)
					ConnectAsNode(uiInfo, positioning, false);
			}
		}

		// Saves a fresh baseline so the next call compares against this item.
		SaveProjectState();
	}

	/// <summary>
	/// Prefixing node IDs with the project ID keeps the nodes of different projects distinct in the
	/// shared explorer.
	/// </summary>
	private string CombineCloudProviderNodeID(string id)
	{
		return String.Format(StringLookup.Get(658121104), Project.ID, id);
	}

	/// <summary>
	/// Tests whether nodeID begins with a project-scoped base path, using ordinal comparison.
	/// </summary>
	private bool IsCloudProviderNodeBaseID(string nodeID)
	{
		var basePath = String.Format(StringLookup.Get(658121014), Project.ID);
		return nodeID.StartsWith(basePath, StringComparison.Ordinal);
	}

	/// <summary>
	/// Built from the same lookup as the root's ID, so it equals rootNode.ID.
	/// </summary>
	public string ProviderNodeID
	{
		get { return CombineCloudProviderNodeID(StringLookup.Get(658120858)); }
	}

	/// <summary>
	/// Every node is held in memory, so each async member wraps the result of its synchronous
	/// counterpart.
	/// </summary>
	bool ICloudExplorerNodeProvider.IsChildNodesAvailableLocally
	{
		get { return true; }
	}

	/// <summary>
	/// An unknown parent ID goes to ThrowIDNotFoundException. The storage node yields an empty
	/// array, because nothing is indexed beneath it.
	/// </summary>
	public string[] GetChildNodeIDs(string parentNodeID)
	{
		ITreeCloudExplorerNode parentNode;
		if (nodesByID.TryGetValue(parentNodeID, out parentNode) == false)
			ThrowExceptionHelper.ThrowIDNotFoundException(parentNodeID);
		return parentNode.Children.Select(node => node.ID).ToArray();
	}

	Task<string[]> ICloudExplorerNodeProvider.GetChildNodeIDsAsync(string parentNodeID)
	{
		return Task.FromResult(GetChildNodeIDs(parentNodeID));
	}

	/// <summary>
	/// Returns null for an unknown ID instead of throwing, unlike GetChildNodeIDs.
	/// </summary>
	public ICloudExplorerNode GetNodeByID(string nodeID)
	{
		ITreeCloudExplorerNode node = null;
		return nodesByID.TryGetValue(nodeID, out node) == false ? null : node;
	}

	Task<ICloudExplorerNode> ICloudExplorerNodeProvider.GetNodeByIDAsync(string nodeID)
	{
		return Task.FromResult(GetNodeByID(nodeID));
	}

	public ICloudExplorerNodeProvider CloudExplorerNodeProvider
	{
		get { return this; }
	}

	/// <summary>
	/// Disposes only component objects that implement IDisposable and clears them. Closing the
	/// windows is left to RemoveUI.
	/// </summary>
	public void Dispose()
	{
		foreach (var info in toolWindowEntries)
		{
			var disposable = info.ToolWindowComponentObject as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
				info.SetToolWindowComponentObject(null);
			}
		}
	}

	/// <summary>
	/// This provider has no nested providers, so it returns an empty array.
	/// </summary>
	public ICloudUIProvider[] GetChildProviders()
	{
		return new ICloudUIProvider[0];
	}

	public ICloudExplorerNode ProviderNode
	{
		get { return rootNode; }
	}
}
