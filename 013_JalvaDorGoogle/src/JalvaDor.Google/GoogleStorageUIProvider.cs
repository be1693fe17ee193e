/*
 * Builds a two-level Cloud Explorer tree for one project: a connection node with a single storage
 * child. It answers node lookups from that in-memory tree and opens a two-pane file management
 * tool window when the storage node's menu commands run, with the project's Google storage on the
 * left and the local file system on the right. SetSolutionItem must run before anything else,
 * because every method reads the project through it. AddUI then builds the nodes, subscribes to
 * tool window events and registers the provider. The _uis settings list (host, state, enabled
 * flag) and the _nodes dictionary are the shared state behind activation, project-change handling,
 * RemoveUI and Dispose.
 */
using JalvaDor.Contracts;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class GoogleStorageUIProvider : ICloudUIProvider, ICloudExplorerNodeProvider, IDisposable
{
    public GoogleStorageUIProvider()
    {
        _uis = new List<GoogleStorageSettings>();
        // Node IDs are matched case-sensitively, so lookups must use exactly the string
        // GenerateNodeID produced.
        _nodes = new Dictionary<string, ITreeCloudExplorerNode>(8, StringComparer.Ordinal);
    }

    public ISolutionItem Item { get { return _item; } }

    public void SetSolutionItem(ISolutionItem item)
    {
        // Rejecting anything that is not an IProject is what makes the cast in GetProject safe for
        // every later call.
        if (!(item is IProject))
            throw new ArgumentException();
        _item = item;
    }

    private IProject GetProject() { return (IProject)Item; }

    private void CreateNodes()
    {
        // Only the node dictionary is cleared here; a new Blob settings entry is appended to _uis
        // at the end of each call.
        _nodes.Clear();

        CloudExplorerNode connectionsNode = new CloudExplorerNode(GetProject(), false);
        // The connection node gets the same ID as ProviderNodeID because both call GenerateNodeID
        // with the same resource key.
        connectionsNode.SetId(GenerateNodeID(ResourceStrings.ml(-421963213)));
        connectionsNode.SetName(GetProject().Name);
        connectionsNode.SetProvider(this);
        connectionsNode.SetImage(_resources.CloudExplorerConnectionImage);
        connectionsNode.SetIconReference(_resources.CloudExplorerConnectionIconReference);
        _connectionsNode = connectionsNode;

        _nodes.Add(_connectionsNode.ID, _connectionsNode);

        // Three commands go on the storage node: the default activation, a show command, and a
        // hidden register command. They share one key and differ by modifiers; the IDs 1000, 1001
        // and 1002 keep them distinct.
        MenuItemCommand activateCommand = new MenuItemCommand()
        {
            Text = ResourceStrings.ml(-421963198),
            IsDefault = true,
            ID = 1000,
            KeyGesture = new KeyGestureInfo()
            {
                Key = ResourceStrings.ml(-421963169)
            }
        };
        MenuItemCommand showCommand = new MenuItemCommand()
        {
            Text = ResourceStrings.ml(-421963157),
            ID = 1001,
            KeyGesture = new KeyGestureInfo()
            {
                Key = ResourceStrings.ml(-421963169),
                Modifiers = ResourceStrings.ml(-421963149)
            }
        };
        MenuItemCommand registerCommand = new MenuItemCommand()
        {
            Text = ResourceStrings.ml(-421963121),
            ID = 1002,
            KeyGesture = new KeyGestureInfo()
            {
                Key = ResourceStrings.ml(-421963169),
                Modifiers = ResourceStrings.ml(-421963092)
            },
            IsVisible = false
        };

        activateCommand.Executed += new EventHandler<MenuItemCommandExecutedEventArgs>(ProviderUI_Executed1);
        showCommand.Executed += new EventHandler<MenuItemCommandExecutedEventArgs>(ProviderUI_Executed2);
        registerCommand.Executed += new EventHandler<MenuItemCommandExecutedEventArgs>(ProviderUI_Executed3);

        CloudExplorerNode storageNode = new CloudExplorerNode(GetProject(), true);
        storageNode.SetId(GenerateNodeID(ResourceStrings.ml(-421968413)));
        storageNode.SetName(ResourceStrings.ml(-421968413));
        storageNode.SetProvider(this);
        storageNode.SetImage(_resources.CloudExplorerBlobStorageImage);
        // The storage node is first drawn as a leaf; its children are never populated in this
        // tree.
        storageNode.SetInitiallyDisplayAsLeaf(true);
        storageNode.SetMenuItems(new MenuItemGroup()
        {
            Priority = 100,
            ItemCommands = new[] { activateCommand, showCommand, registerCommand }
        });
        _storageNode = storageNode;

        LinkNodes(_connectionsNode, _storageNode);
        // Pre-seeding a Blob settings entry bound to the storage node lets GetUIObject find it
        // later instead of creating a second one.
        GoogleStorageSettings settings = new GoogleStorageSettings();
        settings.SetConnection(_storageNode);
        settings.SetServiceType(GoogleStorageServiceType.Blob);
        _uis.Add(settings);
    }

    void ProviderUI_Executed1(object sender, MenuItemCommandExecutedEventArgs e)
    {
        // The default command reuses whichever Blob entry exists and prefers one that is already
        // enabled.
        ActivateUI(GoogleStorageServiceType.Blob);
    }

    void ProviderUI_Executed2(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ShowUI(GoogleStorageServiceType.Blob, false);
    }

    void ProviderUI_Executed3(object sender, MenuItemCommandExecutedEventArgs e)
    {
        // The hidden register command passes true, so the tool window is added to the service but
        // not brought to the front.
        ShowUI(GoogleStorageServiceType.Blob, true);
    }

    /// <summary>
    /// Links a child in both directions and indexes it, so GetChildNodeIDs and GetNodeByID can both
    /// reach it.
    /// </summary>
    private void LinkNodes(ITreeCloudExplorerNode parentNode, ITreeCloudExplorerNode childNode)
    {
        parentNode.Children.Add(childNode);
        childNode.Parent = parentNode;
        _nodes.Add(childNode.ID, childNode);
    }

    public void AddUI(ICloudExplorerNode provider, bool bShowOnlyStorageServicesFoundInConnections = false)
    {
        // Recording the project name and stage here gives ApplyItemChanges its first baseline to
        // compare against.
        EnsureObservers();
        CreateNodes();

        _toolWindowService.ToolWindowCloseRequested += new EventHandler<ToolWindowCloseRequestedEventArgs>(ToolWindows_CloseRequested);
        _toolWindowService.ToolWindowActivated += new EventHandler<ToolWindowActivatedEventArgs>(ToolWindows_Activated);

        // With the flag set, the nodes and event handlers still exist, but the Cloud Explorer
        // service is never told about this provider.
        if (!bShowOnlyStorageServicesFoundInConnections)
            _cloudExplorerService.AddNodeProvider(provider?.ID, this);
    }

    /// <summary>
    /// Only Blob is supported; any other type throws before the list is searched.
    /// </summary>
    private GoogleStorageSettings GetUIObject(GoogleStorageServiceType serviceType)
    {
        GoogleStorageServiceType matchvalue = serviceType;
        CloudExplorerNode baseNode;

        if (matchvalue == GoogleStorageServiceType.Blob)
            baseNode = _storageNode;
        else
            throw new IndexOutOfRangeException(ResourceStrings.ml(-421963074));

        // Returns the first matching entry that has a connection, otherwise creates and stores a
        // new one. After AddUI, the entry seeded in CreateNodes is the one found.
        GoogleStorageSettings uiObject = _uis.Where(ui => ui.GetServiceType() == serviceType).FirstOrDefault(ui => ui.GetConnection() != null);
        if (uiObject != null)
            return uiObject;

        uiObject = new GoogleStorageSettings();
        uiObject.SetConnection(baseNode);
        uiObject.SetServiceType(serviceType);
        _uis.Add(uiObject);
        return uiObject;
    }

    private void ToolWindows_Activated(object sender, ToolWindowActivatedEventArgs e)
    {
        // A tool window ID is mapped back to its settings entry through the host set in
        // CreateUIContents; windows this provider did not create are ignored.
        GoogleStorageSettings uiObject = _uis.Where(ui => ui.GetHost() != null && ui.GetHost().ID == e.ID).FirstOrDefault();
        if (uiObject == null)
            return;

        switch (uiObject.GetServiceType())
        {
            case GoogleStorageServiceType.Blob:
                // For Blob, the state is always the IFileManagementUI stored by CreateUIContents.
                IFileManagementUI managementUI = (IFileManagementUI)uiObject.GetState();
                managementUI.Focus();
                managementUI.UpdatePropertiesEditor();
                break;

            default:
                throw new IndexOutOfRangeException();
        }
    }

    private void ToolWindows_CloseRequested(object sender, ToolWindowCloseRequestedEventArgs e)
    {
        // Closing only disables the entry; host and state stay, so reopening reuses the same
        // window contents.
        GoogleStorageSettings uiObject = _uis.Where(ui => ui.GetHost() != null && ui.GetHost().ID == e.ToolWindowID).FirstOrDefault();
        if (uiObject == null)
            return;

        RemoveUI(uiObject);
    }

    private void CreateUIContents(GoogleStorageSettings uiObject)
    {
        // Contents are built lazily and once per entry; ApplyItemChanges clears the state to force
        // a rebuild.
        if (uiObject.GetState() != null) return;

        _shellProvider.SetWaitCursor();

        switch (uiObject.GetServiceType())
        {
            case GoogleStorageServiceType.Blob:

                {
                    ILocalFileSystemProvider localFileSystemProvider;
                    IFileManagementUI managementUI;

                    // The Google provider is requested per project, which is why a project stage
                    // change tears down and rebuilds these contents.
                    IGoogleFileSystemProvider fileSystemProvider = _googleFileSystem.GetProvider(GetProject());
                    localFileSystemProvider = _localFileSystem.GetProvider();
                    managementUI = _fileManagementUI.GetFileManagementUI();
                    // Settings prefixes are derived from the project ID, so each project keeps its
                    // own persisted panel settings.
                    managementUI.SettingsPrefix = GetProject().ID.ToString();
                    managementUI.LeftPanel.FileSystemUI.FileSystemProvider = fileSystemProvider;
                    managementUI.LeftPanel.FileSystemUI.DefaultLocationID = fileSystemProvider.RootNodeID;
                    managementUI.LeftPanel.FileSystemUI.SettingsPrefix = string.Format(ResourceStrings.ml(-421963061), GetProject().ID);
                    managementUI.RightPanel.FileSystemUI.FileSystemProvider = localFileSystemProvider;
                    managementUI.RightPanel.FileSystemUI.DefaultLocationID = localFileSystemProvider.RootNodeID;
                    managementUI.RightPanel.FileSystemUI.SettingsPrefix = string.Format(ResourceStrings.ml(-421963068), GetProject().ID);
                    ToolWindowModel toolWindow = new ToolWindowModel();
                    // The post-increment gives each built tool window a fresh counter value, so
                    // rebuilt windows get new IDs.
                    toolWindow.SetId(GenerateNodeID(string.Format(ResourceStrings.ml(-421963052), _commonNodeCounter++)));
                    toolWindow.SetProviderId(ProviderNodeID);
                    toolWindow.SetServiceId(_storageNode.ID);
                    toolWindow.SetHeader(uiObject.FormatLocation(GetProject().Name, null));
                    toolWindow.SetImage(_resources.CloudExplorerConnectionImage);
                    toolWindow.SetUi(managementUI.UI);
                    uiObject.SetState(managementUI);
                    uiObject.SetHost(toolWindow);
                    return;
                }

            default:
                throw new IndexOutOfRangeException();
        }
    }

    private void ActivateUI(GoogleStorageServiceType serviceType)
    {
        // OrderByDescending on a bool puts enabled entries (true) before disabled ones. Nothing
        // happens if no Blob entry exists yet, for example before AddUI.
        GoogleStorageSettings uiObject = _uis.Where(ui => ui.GetServiceType() == serviceType).OrderByDescending(ui => ui.GetEnabled()).FirstOrDefault();
        if (uiObject == null)
            return;

        ActivateUI(uiObject, null, false);
    }

    private void ShowUI(GoogleStorageServiceType serviceType, bool bOnlyShowMainToolWindow)
    {
        GoogleStorageSettings uiObject = GetUIObject(serviceType);
        if (uiObject == null)
            return;

        ActivateUI(uiObject, null, bOnlyShowMainToolWindow);
    }

    /// <summary>
    /// Adds the host to the tool window service only while the entry is disabled, so repeated
    /// activation never adds it twice. The positioning is applied only on that first add.
    /// </summary>
    private void ActivateUI(GoogleStorageSettings uiObject, ToolWindowPositioningInfo? positioning, bool bOnlyShowMainToolWindow)
    {
        CreateUIContents(uiObject);

        if (!uiObject.GetEnabled())
        {
            _toolWindowService.AddToolWindow(uiObject.GetHost());

            if (positioning != null)
                _toolWindowService.SetToolWindowPositioning(uiObject.GetHost().ID, positioning.Value);

            uiObject.SetEnabled(true);
        }

        // Passing true leaves the window registered but does not make it visible.
        if (!bOnlyShowMainToolWindow)
            _toolWindowService.MakeToolWindowVisible(uiObject.GetHost().ID);
    }

    private void RemoveUI(GoogleStorageSettings uiObject)
    {
        // Disabled entries have no window in the service to remove, so they are skipped.
        if (!uiObject.GetEnabled())
            return;

        _toolWindowService.RemoveToolWindow(uiObject.GetHost().ID);

        uiObject.SetEnabled(false);
    }

    /// <summary>
    /// Removes every enabled window, unregisters the node provider, and detaches the handlers that
    /// AddUI subscribed.
    /// </summary>
    public void RemoveUI()
    {
        foreach (GoogleStorageSettings uiObject in _uis)
        {
            RemoveUI(uiObject);
        }

        _cloudExplorerService.RemoveNodeProvider(this);

        _toolWindowService.ToolWindowActivated -= new EventHandler<ToolWindowActivatedEventArgs>(ToolWindows_Activated);
        _toolWindowService.ToolWindowCloseRequested -= new EventHandler<ToolWindowCloseRequestedEventArgs>(ToolWindows_CloseRequested);
    }

    private void EnsureObservers()
    {
        _project_lastName = GetProject().Name;
        _project_lastStage = GetProject().GetProperty(ResourceStrings.ml(-421966050));
    }

    /// <summary>
    /// The incoming item replaces the stored one, and an ArgumentException is thrown for a
    /// non-project. The name and stage are then compared with the values EnsureObservers recorded
    /// earlier.
    /// </summary>
    public void ApplyItemChanges(ISolutionItem item, out bool bItemRequiresLoadOrSave)
    {
        bItemRequiresLoadOrSave = false;

        SetSolutionItem(item);

        // A rename only updates labels: the connection node name and the headers of enabled
        // windows, each followed by a refresh.
        if (GetProject().Name.Equals(_project_lastName, StringComparison.Ordinal) == false)
        {
            _connectionsNode.SetName(GetProject().Name);
            _cloudExplorerService.RefreshNode(_connectionsNode.ID);

            foreach (var uiObject in _uis)
            {
                if (uiObject.GetEnabled())
                {
                    uiObject.GetHost().SetHeader(uiObject.FormatLocation(GetProject().Name, null));
                    _toolWindowService.RefreshToolWindow(uiObject.GetHost().ID);
                }
            }
        }

        if (GetProject().GetProperty(ResourceStrings.ml(-421966050)).Equals(_project_lastStage, StringComparison.Ordinal) == false)
        {
            ToolWindowPositioningInfo? toolWindowPositioning = null;

            // On a stage change, each enabled window's position is captured and the window is
            // removed. Host and state are then dropped, so ActivateUI rebuilds the contents
            // against the current project and re-adds the window in the same position.
            foreach (GoogleStorageSettings uiObject in _uis)
            {
                bool bIsActivated = uiObject.GetEnabled();
                if (bIsActivated)
                {
                    toolWindowPositioning = _toolWindowService.GetToolWindowPositioning(uiObject.GetHost().ID);
                    RemoveUI(uiObject);
                }

                uiObject.SetHost(null);
                uiObject.SetState(null);

                if (bIsActivated)
                    ActivateUI(uiObject, toolWindowPositioning, false);
            }
        }

        // Refreshing the baseline makes the next call detect only changes made after this one.
        EnsureObservers();
    }

    private string GenerateNodeID(string name)
    {
        // The project ID and the given name are both passed as arguments to a resource format
        // string.
        return string.Format(ResourceStrings.ml(-421963018), GetProject().ID, name);
    }

    public string ProviderNodeID { get { return GenerateNodeID(ResourceStrings.ml(-421963213)); } }

    bool ICloudExplorerNodeProvider.IsChildNodesAvailableLocally { get { return true; } }

    public string[] GetChildNodeIDs(string nodeID)
    {
        ITreeCloudExplorerNode parentNode;
        if (_nodes.TryGetValue(nodeID, out parentNode) == false)
            ThrowExceptionHelper.ThrowIDNotFoundException(nodeID);
        // An unknown ID is reported through ThrowExceptionHelper, whereas GetNodeByID returns null
        // in that case.
        return parentNode.Children.Select((node) => node.ID).ToArray();
    }

    Task<string[]> ICloudExplorerNodeProvider.GetChildNodeIDsAsync(string nodeID)
    {
        // The whole tree is held in memory, so the async variants wrap the synchronous results in
        // completed tasks.
        return Task.FromResult(GetChildNodeIDs(nodeID));
    }

    public ICloudExplorerNode GetNodeByID(string nodeID)
    {
        ITreeCloudExplorerNode resultNode = null;
        if (_nodes.TryGetValue(nodeID, out resultNode) == false)
            return null;
        return resultNode;
    }

    Task<ICloudExplorerNode> ICloudExplorerNodeProvider.GetNodeByIDAsync(string nodeID)
    {
        return Task.FromResult(GetNodeByID(nodeID));
    }

    public ICloudExplorerNodeProvider CloudExplorerNodeProvider { get { return this; } }

    public void Dispose()
    {
        foreach (GoogleStorageSettings uiObject in _uis)
        {
            // Only states that implement IDisposable are disposed and cleared; entries with other
            // states keep them.
            IDisposable ui = uiObject.GetState() as IDisposable;
            if (ui != null)
            {
                ui.Dispose();
                uiObject.SetState(null);
            }
        }
    }

    public ICloudUIProvider[] GetChildProviders()
    {
        // The provider never has child providers; it always returns an empty array.
        return new ICloudUIProvider[0];
    }

    public ICloudExplorerNode ProviderNode { get { return _connectionsNode; } }
}
