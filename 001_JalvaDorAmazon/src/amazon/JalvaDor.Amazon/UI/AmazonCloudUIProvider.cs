/*
 * Shows one project in the cloud explorer as a root node with a "Blob Storage" child. From that
 * child it opens two-panel file-management tool windows, with Amazon storage on the left and the
 * local file system on the right. A project must be assigned first, because every node ID,
 * settings key and header is built from it. AddUI builds the tree and subscribes to window-manager
 * events, and menu commands reach CreateToolWindowAndAddToManager, which sets up a service entry's
 * UI on first use. Each ServiceNodeEntry in serviceNodes holds the UI, the tool window and a
 * created flag, which the activate, close, rename and settings-prefix handlers read and reset.
 * Each location change in the left panel checks bucket versioning and adds or removes a "Show
 * deleted objects" toggle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using JalvaDor.Amazon.Contracts;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Actions;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Framework;

internal sealed partial class AmazonProjectCloudProvider : ICloudUIProvider, ICloudExplorerNodeProvider, IDisposable
{
    /// <summary>
    /// Creates only the empty collections; Item stays null until AssignItem, and the tree is built
    /// only by AddUI.
    /// </summary>
    public AmazonProjectCloudProvider()
    {
        serviceNodes = new List<ServiceNodeEntry>();
        // Keys are full provider IDs such as "CP:Amazon:{projectID}:blob", compared ordinally and
        // so case-sensitively.
        nodesById = new Dictionary<String, ITreeCloudExplorerNode>(8, StringComparer.Ordinal);
    }

    public ISolutionItem Item
    {
        get { return solutionItem; }
    }

    /// <summary>
    /// Null fails the IProject test too, so any non-project throws ArgumentException and the cast
    /// in GetProject cannot fail after this.
    /// </summary>
    public void AssignItem(ISolutionItem item)
    {
        if (!(item is IProject))
        {
            throw new ArgumentException();
        }

        solutionItem = item;
    }

    private IProject GetProject()
    {
        return (IProject)Item;
    }

    /// <summary>
    /// Rebuilds the tree: clears the ID lookup, makes the root and blob nodes, and appends a Blob
    /// ServiceNodeEntry. serviceNodes itself is not cleared here, so each call adds one more entry.
    /// </summary>
    private void InitializeUI()
    {
        nodesById.Clear();

        ExplorerNode node = new ExplorerNode(GetProject(), false);
        node.SetID(GetProviderNodeID("root"));
        node.SetName(GetProject().Name);
        node.SetProvider(this);
        node.SetImage(m_cloudIconReferenceResolver.CloudExplorerConnectionImage);
        node.SetIconReference(m_cloudIconReferenceResolver.CloudExplorerConnectionIconReference);
        projectNode = node;
        // The root has no parent, so it is registered directly; children are registered through
        // AddTreeNode.
        nodesById.Add(projectNode.ID, projectNode);

        // All three commands use F5 with different modifiers: plain F5 refreshes, Ctrl+F5 resets
        // and Ctrl+Alt+F5 shows deleted objects. The third command is hidden by IsVisible = false.
        MenuItemCommand refreshItem = new MenuItemCommand { Text = "&Refresh", IsDefault = true, ID = 1000, KeyGesture = new KeyGestureInfo { Key = "F5" } };
        MenuItemCommand resetToDefaultLocationsItem = new MenuItemCommand { Text = "Reset to default Locations", ID = 1001, KeyGesture = new KeyGestureInfo { Key = "F5", Modifiers = "Control" } };
        MenuItemCommand showDeletedObjectsItem = new MenuItemCommand { Text = "Show deleted objects", ID = 1002, KeyGesture = new KeyGestureInfo { Key = "F5", Modifiers = "Control,Alt" }, IsVisible = false };

        refreshItem.Executed += OnRefreshItemExecuted;
        resetToDefaultLocationsItem.Executed += OnResetToDefaultLocationsItemExecuted;
        showDeletedObjectsItem.Executed += OnShowDeletedObjectsItemExecuted;

        node = new ExplorerNode(GetProject(), true);
        node.SetID(GetProviderNodeID("blob"));
        node.SetName("Blob Storage");
        node.SetProvider(this);
        node.SetImage(m_cloudIconReferenceResolver.CloudExplorerBlobStorageImage);
        node.SetInitiallyDisplayAsLeaf(true);
        node.SetMenuItems(new MenuItemGroup { Priority = 100, ItemCommands = new[] { refreshItem, resetToDefaultLocationsItem, showDeletedObjectsItem } });
        blobStorageNode = node;

        AddTreeNode(projectNode, blobStorageNode);
        ServiceNodeEntry serviceNode = new ServiceNodeEntry();
        serviceNode.SetTreeNode(blobStorageNode);
        serviceNode.SetServiceType(AmazonStorageServiceType.Blob);
        serviceNodes.Add(serviceNode);
    }

    /// <summary>
    /// Refresh reuses an existing entry, while the two reset handlers go through
    /// GetNodeByServiceType, which can create a new entry and so a second window.
    /// </summary>
    private void OnRefreshItemExecuted(Object sender, MenuItemCommandExecutedEventArgs e)
    {
        RefreshUI(AmazonStorageServiceType.Blob);
    }

    private void OnResetToDefaultLocationsItemExecuted(Object sender, MenuItemCommandExecutedEventArgs e)
    {
        ResetToDefaultLocationsUI(AmazonStorageServiceType.Blob, false);
    }

    /// <summary>
    /// This is the reset path with doesNotHaveFocus set to true, so the window is added or reused
    /// but MakeToolWindowVisible is not called.
    /// </summary>
    private void OnShowDeletedObjectsItemExecuted(Object sender, MenuItemCommandExecutedEventArgs e)
    {
        ResetToDefaultLocationsUI(AmazonStorageServiceType.Blob, true);
    }

    /// <summary>
    /// Links parent and child both ways and registers the child; Dictionary.Add throws on a
    /// repeated ID, so child IDs must be unique.
    /// </summary>
    private void AddTreeNode(ITreeCloudExplorerNode parentNode, ITreeCloudExplorerNode node)
    {
        parentNode.Children.Add(node);
        node.Parent = parentNode;
        nodesById.Add(node.ID, node);
    }

    /// <summary>
    /// InitializeOneTimeUI runs first to record the name and SettingsPrefix that ApplyItemChanges
    /// later compares against. With lazyAdd the provider is not registered with the node manager,
    /// and a null targetNode passes a null ID.
    /// </summary>
    public void AddUI(ICloudExplorerNode targetNode, Boolean lazyAdd = false)
    {
        InitializeOneTimeUI();
        InitializeUI();

        // These subscriptions are removed in RemoveUI; a second AddUI without RemoveUI would
        // subscribe twice.
        m_windowManager.ToolWindowCloseRequested += OnToolWindowCloseRequested;
        m_windowManager.ToolWindowActivated += OnToolWindowActivated;

        if (!lazyAdd)
        {
            m_cloudExplorerNodeManager.AddNodeProvider(targetNode?.ID, this);
        }
    }

    /// <summary>
    /// Supports only Blob; any other type throws IndexOutOfRangeException. For example, if the only
    /// Blob entry already has an open window, a new entry on the same tree node is created, so a
    /// reset opens a second window.
    /// </summary>
    private ServiceNodeEntry GetNodeByServiceType(AmazonStorageServiceType serviceType)
    {
        ExplorerNode parentNode;
        switch (serviceType)
        {
            case AmazonStorageServiceType.Blob:
                parentNode = blobStorageNode;
                break;

            default:
                throw new IndexOutOfRangeException($"{nameof(serviceType)} is not within the expected range.");
        }

        // Returns the first entry of this type whose tool window is not open.
        ServiceNodeEntry node = serviceNodes.Where(n => n.GetServiceType() == serviceType).FirstOrDefault(n => !n.IsToolWindowCreated());

        if (node != null)
        {
            return node;
        }

        // Create new node
        node = new ServiceNodeEntry();
        node.SetTreeNode(parentNode);
        node.SetServiceType(serviceType);
        serviceNodes.Add(node);

        return node;
    }

    /// <summary>
    /// Windows from other providers have no matching entry and are ignored; a matching Blob window
    /// takes focus and updates its properties editor.
    /// </summary>
    private void OnToolWindowActivated(Object sender, ToolWindowActivatedEventArgs e)
    {
        ServiceNodeEntry node = serviceNodes.Where(n => n.IsToolWindowCreated() && String.Equals(n.GetToolWindow().ID, e.ID, StringComparison.Ordinal)).FirstOrDefault();
        if (node == null)
        {
            return;
        }

        if (node.GetServiceType() == AmazonStorageServiceType.Blob)
        {
            IFileManagementUI fileManagementUI = (IFileManagementUI)node.GetUI();
            fileManagementUI.Focus();
            fileManagementUI.UpdatePropertiesEditor();
        }
        else
        {
            throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Only the window is closed and the flag cleared; the entry keeps its UI and tool window, so
    /// reopening reuses them.
    /// </summary>
    private void OnToolWindowCloseRequested(Object sender, ToolWindowCloseRequestedEventArgs e)
    {
        ServiceNodeEntry node = serviceNodes.Where(n => n.IsToolWindowCreated() && String.Equals(n.GetToolWindow().ID, e.ToolWindowID, StringComparison.Ordinal)).FirstOrDefault();
        if (node == null)
        {
            return;
        }

        RemoveToolWindow(node);
    }

    /// <summary>
    /// Runs once per entry: once a UI is set it returns at once, until ApplyItemChanges or Dispose
    /// clears the UI.
    /// </summary>
    private void ConfigureServiceNodeComplete(ServiceNodeEntry serviceNode)
    {
        if (serviceNode.GetUI() != null)
        {
            return;
        }

        m_uiDispatcher.SetWaitCursor();

        if (serviceNode.GetServiceType() == AmazonStorageServiceType.Blob)
        {
            IAmazonFileSystemProvider sourceFSP = m_amazonStorageAccountProviderFactory.GetProvider(GetProject());
            ILocalFileSystemProvider targetFSP = m_localFileSystemProviderFactory.GetProvider();

            IFileManagementUI fileManagementUI = m_fileManagementUiFactory.GetFileManagementUI();
            fileManagementUI.SettingsPrefix = GetProject().ID.ToString();
            serviceNode.SetUI(fileManagementUI);
            serviceNode.SetFileSystemProvider(sourceFSP);
            // The deleted-objects provider wraps the same source provider and is attached to the
            // left panel only while the toggle is checked.
            serviceNode.SetAlternativeDataProvider(new DeletedObjectsDataProvider(sourceFSP));

            fileManagementUI.LeftPanel.FileSystemUI.FileSystemProvider = sourceFSP;
            fileManagementUI.LeftPanel.FileSystemUI.DefaultLocationID = sourceFSP.RootNodeID;
            fileManagementUI.LeftPanel.FileSystemUI.SettingsPrefix = GetStorageAccountNodeSettingsPrefix();
            // The handler reads the UI back from the entry, so it uses whatever UI the entry holds
            // when the event fires. The call that follows loads versioning for the starting
            // location.
            fileManagementUI.LeftPanel.FileSystemUI.CurrentLocationChanged += (sender, e) => LoadBucketVersioningInformation(serviceNode, ((IFileManagementUI)serviceNode.GetUI()).LeftPanel.FileSystemUI.CurrentLocationID);
            LoadBucketVersioningInformation(serviceNode, fileManagementUI.LeftPanel.FileSystemUI.CurrentLocationID);

            fileManagementUI.RightPanel.FileSystemUI.FileSystemProvider = targetFSP;
            fileManagementUI.RightPanel.FileSystemUI.DefaultLocationID = targetFSP.RootNodeID;
            fileManagementUI.RightPanel.FileSystemUI.SettingsPrefix = String.Format(CultureInfo.InvariantCulture, "{0}::BsRightPanel", GetProject().ID);

            ToolWindow toolWindow = new ToolWindow();
            // nodeSequence++ gives each window its own ID, e.g. "CP:Amazon:{projectID}:Window:0"
            // and then "...:Window:1".
            toolWindow.SetId(GetProviderNodeID(String.Format(CultureInfo.InvariantCulture, "Window:{0}", nodeSequence++)));
            toolWindow.SetProviderId(ProviderNodeID);
            // The service ID is always the blob node's ID, whichever entry owns the window.
            toolWindow.SetServiceId(blobStorageNode.ID);
            toolWindow.SetHeader(CreateToolWindowHeaderTextFromProject(GetProject().Name));
            toolWindow.SetImage(m_cloudIconReferenceResolver.CloudExplorerConnectionImage);
            toolWindow.SetUI(fileManagementUI.UI);
            serviceNode.SetToolWindow(toolWindow);
        }
    }

    private void RefreshUI(AmazonStorageServiceType serviceType)
    {
        // Ordering by the created flag in descending order puts entries with open windows first.
        // If no entry of this type exists, nothing happens.
        ServiceNodeEntry node = serviceNodes.Where(n => n.GetServiceType() == serviceType).OrderByDescending(n => n.IsToolWindowCreated()).FirstOrDefault();
        if (node != null)
        {
            CreateToolWindowAndAddToManager(node, positioningInfo: null, doesNotHaveFocus: false);
        }
    }

    private void ResetToDefaultLocationsUI(AmazonStorageServiceType serviceType, Boolean doesNotHaveFocus)
    {
        ServiceNodeEntry node = GetNodeByServiceType(serviceType);
        if (node != null)
        {
            CreateToolWindowAndAddToManager(node, positioningInfo: null, doesNotHaveFocus: doesNotHaveFocus);
        }
    }

    /// <summary>
    /// Setup comes first so the entry has a tool window to add. Positioning is applied only when
    /// the window is first added, and focus is handled separately from adding.
    /// </summary>
    private void CreateToolWindowAndAddToManager(ServiceNodeEntry node, ToolWindowPositioningInfo? positioningInfo, Boolean doesNotHaveFocus)
    {
        ConfigureServiceNodeComplete(node);
        if (!node.IsToolWindowCreated())
        {
            m_windowManager.AddToolWindow(node.GetToolWindow());
            if (positioningInfo.HasValue)
            {
                m_windowManager.SetToolWindowPositioning(node.GetToolWindow().ID, positioningInfo.Value);
            }
            node.SetToolWindowCreated(true);
        }

        if (!doesNotHaveFocus)
        {
            m_windowManager.MakeToolWindowVisible(node.GetToolWindow().ID);
        }
    }

    /// <summary>
    /// For a project named "Demo" this gives "Amazon Blob Storage @ 'Demo'".
    /// </summary>
    internal static String CreateToolWindowHeaderTextFromProject(String projectName)
    {
        return String.Format(CultureInfo.InvariantCulture, "Amazon Blob Storage @ '{0}'", projectName);
    }

    /// <summary>
    /// The task is discarded, so exceptions that escape the async method are not seen by callers
    /// such as the location-changed handler.
    /// </summary>
    private void LoadBucketVersioningInformation(ServiceNodeEntry serviceNode, String folderID)
    {
        _ = LoadBucketVersioningInformation_Async(serviceNode, folderID);
    }

    private async Task LoadBucketVersioningInformation_Async(ServiceNodeEntry serviceNode, String folderID)
    {
        AmazonBucketVersioningInfo bucketVersionInfo = null;

        {
            IAmazonFileSystemProvider fileSystemProvider = (IAmazonFileSystemProvider)serviceNode.GetFileSystemProvider();
            IFileManagementUI fileManagementUI = (IFileManagementUI)serviceNode.GetUI();

            // When the location's parent ID is null, no bucket lookup is done, bucketVersionInfo
            // stays null and the toggle is removed.
            if (fileSystemProvider.GetParentNodeID(folderID) != null)
            {
                String bucketID = fileSystemProvider.GetParentBucketID(folderID);
                try
                {
                    // Runs on the thread pool with allowCachedValue false, so each location change
                    // asks again. Any failure is swallowed and treated as versioning off.
                    bucketVersionInfo = await Task.Run<AmazonBucketVersioningInfo>(() => m_amazonStorageHelper.GetBucketVersioning(fileSystemProvider.Project, bucketID, allowCachedValue: false));
                }
                catch (Exception)
                {
                }
            }

            Boolean hasToolbarAction = false;
            if (serviceNode.GetShowDeletedObjectsAction() != null)
            {
                hasToolbarAction = fileManagementUI.LeftPanel.CustomToolbarActions.Contains(serviceNode.GetShowDeletedObjectsAction());
            }

            // A null result or status Off removes the toggle; any other status adds it. Each
            // change happens only if the toolbar does not already match.
            if (bucketVersionInfo == null || bucketVersionInfo.Status == AmazonBucketVersioningStatus.Off)
            {
                // versioning is not required
                if (hasToolbarAction)
                {
                    // Toolbar changes after the await are passed through the UI dispatcher.
                    m_uiDispatcher.Invoke(() => fileManagementUI.LeftPanel.CustomToolbarActions.Remove(serviceNode.GetShowDeletedObjectsAction()));
                }
            }
            else
            {
                // versioning needed
                if (!hasToolbarAction)
                {
                    // The action is created once per entry and reused on later adds;
                    // ApplyItemChanges clears it when the settings prefix changes.
                    CreateShowDeletedObjectsAction(serviceNode);
                    m_uiDispatcher.Invoke(() => fileManagementUI.LeftPanel.CustomToolbarActions.Add(serviceNode.GetShowDeletedObjectsAction()));
                }
            }
        }
    }

    private String GetStorageAccountNodeSettingsPrefix()
    {
        return String.Format(CultureInfo.InvariantCulture, "{0}::BsRightPanel::Nodes", GetProject().ID);
    }

    /// <summary>
    /// The key has the form
    /// "CP:Amazon:{projectID}::BsRightPanel::Nodes:ShowDeletedObjectsToolbarActionValue". A missing
    /// or unparsable value gives false.
    /// </summary>
    private Boolean GetShowDeletedObjectsToolbarActionValueFromSettings()
    {
        const Boolean defaultValue = false;
        Boolean result = defaultValue;
        String rawValue = m_uiConfigurationManager.GetValue(String.Format(CultureInfo.InvariantCulture, "CP:Amazon:{0}:{1}", GetStorageAccountNodeSettingsPrefix(), "ShowDeletedObjectsToolbarActionValue"));
        if (rawValue != null)
        {
            Boolean.TryParse(rawValue, out result);
        }
        return result;
    }

    private void SetShowDeletedObjectsToolbarActionValueIntoSettings(Boolean value)
    {
        // Boolean.ToString writes "True" or "False", which Boolean.TryParse reads back.
        m_uiConfigurationManager.SetValue(String.Format(CultureInfo.InvariantCulture, "CP:Amazon:{0}:{1}", GetStorageAccountNodeSettingsPrefix(), "ShowDeletedObjectsToolbarActionValue"), value.ToString());
    }

    private void CreateShowDeletedObjectsAction(ServiceNodeEntry serviceNode)
    {
        if (serviceNode.GetShowDeletedObjectsAction() != null)
        {
            return;
        }

        IFileManagementUI fileManagementUI = (IFileManagementUI)serviceNode.GetUI();
        // Keeps the action enabled only while the left file-system UI can refresh, and does
        // nothing while the panel or its UI is null.
        Action<UIAction> inStateUpdate = action =>
        {
            if (fileManagementUI.LeftPanel == null)
            {
                return;
            }
            if (fileManagementUI.LeftPanel.FileSystemUI == null)
            {
                return;
            }

            action.IsEnabled = fileManagementUI.LeftPanel.FileSystemUI.CanRefresh;
        };

        serviceNode.SetShowDeletedObjectsAction(new UIAction(inStateUpdate)
        {
            CanBeChecked = true,
            ToolTipText = "Show deleted objects",
            Image = m_amazonIconReferenceResolver.ShowDeletedObjectsButtonImage
        });
        // On each toggle the state is saved, the deleted-objects provider is attached when checked
        // and removed when unchecked, the panel is reloaded and the action's enabled state is
        // updated.
        serviceNode.GetShowDeletedObjectsAction().CheckedChanged += (Object sender, EventArgs e) =>
        {
            SetShowDeletedObjectsToolbarActionValueIntoSettings(serviceNode.GetShowDeletedObjectsAction().IsChecked);
            fileManagementUI.LeftPanel.FileSystemUI.AlternativeDataProvider = (IFileSystemUIDataProvider)(serviceNode.GetShowDeletedObjectsAction().IsChecked ? serviceNode.GetAlternativeDataProvider() : null);
            fileManagementUI.LeftPanel.FileSystemUI.Refresh();
            ((UIAction)sender).UpdateState();
        };
    }

    /// <summary>
    /// Does nothing for entries whose window is not open.
    /// </summary>
    private void RemoveToolWindow(ServiceNodeEntry node)
    {
        if (node.IsToolWindowCreated())
        {
            m_windowManager.RemoveToolWindow(node.GetToolWindow().ID);
            node.SetToolWindowCreated(false);
        }
    }

    /// <summary>
    /// Closes windows but keeps entries and their UIs; disposing the UIs is left to Dispose.
    /// </summary>
    public void RemoveUI()
    {
        foreach (ServiceNodeEntry node in serviceNodes)
        {
            RemoveToolWindow(node);
        }

        m_cloudExplorerNodeManager.RemoveNodeProvider(this);

        m_windowManager.ToolWindowActivated -= OnToolWindowActivated;
        m_windowManager.ToolWindowCloseRequested -= OnToolWindowCloseRequested;
    }

    /// <summary>
    /// Records the values that ApplyItemChanges compares against to find a rename or a prefix
    /// change.
    /// </summary>
    private void InitializeOneTimeUI()
    {
        projectName = GetProject().Name;
        projectPropertyValue = GetProject().GetProperty("SettingsPrefix");
    }

    /// <summary>
    /// requestReload is always false. AssignItem throws for non-projects before anything changes,
    /// and the recorded values are updated at the end for the next comparison.
    /// </summary>
    public void ApplyItemChanges(ISolutionItem item, out Boolean requestReload)
    {
        requestReload = false;

        AssignItem(item);

        // On rename, the root node is renamed and refreshed, and only open windows get a new
        // header.
        if (!String.Equals(GetProject().Name, projectName, StringComparison.Ordinal))
        {
            // Project name changed
            projectNode.SetName(GetProject().Name);
            m_cloudExplorerNodeManager.RefreshNode(projectNode.ID);

            foreach (ServiceNodeEntry node in serviceNodes)
            {
                if (node.IsToolWindowCreated())
                {
                    node.GetToolWindow().SetHeader(node.CreateToolWindowHeaderText(GetProject().Name, null));
                    m_windowManager.RefreshToolWindow(node.GetToolWindow().ID);
                }
            }
        }

        if (!String.Equals(GetProject().GetProperty("SettingsPrefix"), projectPropertyValue, StringComparison.Ordinal))
        {
            // Solution settings prefix changed

            // Close all tool windows, clear nodes and recreate
            ToolWindowPositioningInfo? positioningInfo = null;
            // Each open window's position is read before it closes, then the entry is rebuilt and
            // reopened at that position. Entries without a window are only cleared.
            foreach (ServiceNodeEntry node in serviceNodes)
            {
                Boolean hasToolWindow = node.IsToolWindowCreated();
                if (hasToolWindow)
                {
                    positioningInfo = m_windowManager.GetToolWindowPositioning(node.GetToolWindow().ID);
                    RemoveToolWindow(node);
                }

                node.SetToolWindow(null);
                // Clearing the UI makes ConfigureServiceNodeComplete build a new one, whose
                // settings prefixes are taken from the project again.
                node.SetUI(null);
                node.SetShowDeletedObjectsAction(null);

                if (hasToolWindow)
                {
                    CreateToolWindowAndAddToManager(node, positioningInfo, doesNotHaveFocus: false);
                }
            }
        }

        InitializeOneTimeUI();
    }

    /// <summary>
    /// For example, "root" becomes "CP:Amazon:{projectID}:root".
    /// </summary>
    private String GetProviderNodeID(String providerNodeID)
    {
        return String.Format(CultureInfo.InvariantCulture, "CP:Amazon:{0}:{1}", GetProject().ID, providerNodeID);
    }

    private Boolean BelongsToProvider(String nodeID)
    {
        // The trailing colon matters: for project 1 the prefix "CP:Amazon:1:" does not match
        // "CP:Amazon:12:root".
        String providerNodeIDPrefix = String.Format(CultureInfo.InvariantCulture, "CP:Amazon:{0}:", GetProject().ID);
        return nodeID.StartsWith(providerNodeIDPrefix, StringComparison.Ordinal);
    }

    public String ProviderNodeID
    {
        get { return GetProviderNodeID("root"); }
    }

    Boolean ICloudExplorerNodeProvider.IsChildNodesAvailableLocally
    {
        get { return true; }
    }

    /// <summary>
    /// An unknown ID is reported through ThrowIDNotFoundException. A known ID returns its
    /// children's IDs in insertion order.
    /// </summary>
    public String[] GetChildNodeIDs(String nodeID)
    {
        if (!nodesById.TryGetValue(nodeID, out var node))
        {
            ThrowExceptionHelper.ThrowIDNotFoundException(nodeID);
        }
        return node.Children.Select(n => n.ID).ToArray();
    }

    /// <summary>
    /// All nodes live in memory, as IsChildNodesAvailableLocally says, so the async forms just wrap
    /// the synchronous results.
    /// </summary>
    Task<String[]> ICloudExplorerNodeProvider.GetChildNodeIDsAsync(String nodeID)
    {
        return Task.FromResult(GetChildNodeIDs(nodeID));
    }

    /// <summary>
    /// Returns null for an unknown ID, unlike GetChildNodeIDs.
    /// </summary>
    public ICloudExplorerNode GetNodeByID(String nodeID)
    {
        nodesById.TryGetValue(nodeID, out var node);
        return node;
    }

    Task<ICloudExplorerNode> ICloudExplorerNodeProvider.GetNodeByIDAsync(String nodeID)
    {
        return Task.FromResult(GetNodeByID(nodeID));
    }

    public ICloudExplorerNodeProvider CloudExplorerNodeProvider
    {
        get { return this; }
    }

    /// <summary>
    /// Disposes only UIs that implement IDisposable and clears them, so a later open builds new
    /// ones; windows and event subscriptions are left as they are.
    /// </summary>
    public void Dispose()
    {
        foreach (ServiceNodeEntry node in serviceNodes)
        {
            if (node.GetUI() is IDisposable disposableUI)
            {
                disposableUI.Dispose();
                node.SetUI(null);
            }
        }
    }

    /// <summary>
    /// This provider has no child providers, so the array is empty.
    /// </summary>
    public ICloudUIProvider[] GetChildProviders()
    {
        return new ICloudUIProvider[0];
    }

    public ICloudExplorerNode ProviderNode
    {
        get { return projectNode; }
    }
}
