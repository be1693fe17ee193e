/*
 * Builds a small in-memory tree of cloud explorer nodes for one project: a connection node with a
 * single blob storage child. It serves those nodes by ID and opens a two-panel file management
 * tool window from the storage node's context menu. SetSolutionItem must be called before AddUI,
 * because node IDs, names and file system providers all come from the project. nodeDictionary
 * backs the node lookups. toolWindowList holds ServiceTypeWindow records, each with a storage
 * type, a UI, a tool window descriptor and an active flag. The shell event handlers and
 * ApplyItemChanges keep those records in step with the shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Google.Contracts.UI;

internal sealed partial class GoogleStorageUIProvider : ICloudUIProvider, ICloudExplorerNodeProvider, IDisposable
{
    /// <summary>
    /// Node IDs are compared ordinally, so lookups are case-sensitive.
    /// </summary>
    public GoogleStorageUIProvider()
    {
        this.toolWindowList = new List<ServiceTypeWindow>();
        this.nodeDictionary = new Dictionary<string, ITreeCloudExplorerNode>(8, StringComparer.Ordinal);
    }

    public ISolutionItem Item { get => this.solutionItem; }

    /// <summary>
    /// Anything that is not an IProject is rejected before the field changes, which is what makes
    /// the cast in GetProject valid afterwards.
    /// </summary>
    public void SetSolutionItem(ISolutionItem item)
    {
        if (!(item is IProject))
        {
            throw new ArgumentException();
        }

        this.solutionItem = item;
    }

    private IProject GetProject()
    {
        return (IProject)this.Item;
    }

    /// <summary>
    /// Clears the node dictionary but not toolWindowList, so each call appends another blob storage
    /// record to that list.
    /// </summary>
    private void CreateNodeHierarchy()
    {
        this.nodeDictionary.Clear();

        this.explorerConnectionNode = new TreeExplorerNode(this.GetProject(), false);
        // This ID is built the same way as ProviderNodeID, so the root node's ID equals the
        // provider's ID.
        this.explorerConnectionNode.SetID(this.composeAccountNodeID(StringResources.GetString(-999551794)));
        this.explorerConnectionNode.SetName(((ISolutionItem)this.GetProject()).Name);
        this.explorerConnectionNode.SetNodeProvider(this);
        this.explorerConnectionNode.SetImage(CloudImages.CloudExplorerConnectionImage);

        // The root is registered directly because it has no parent; every other node goes through
        // AddChildNode.
        this.nodeDictionary.Add(this.explorerConnectionNode.ID, this.explorerConnectionNode);

        // The three commands share one key and differ only in their modifiers. The first is the
        // default action and the third is hidden from the menu.
        MenuItemCommand serviceToolWindowNormalCommand = new MenuItemCommand()
        {
            Text = StringResources.GetString(-999551171),
            IsDefault = true,
            ID = 1000,
            KeyGesture = new KeyGestureInfo()
            {
                Key = StringResources.GetString(-999551190),
            },
        };
        MenuItemCommand serviceToolWindowSingleCommand = new MenuItemCommand()
        {
            Text = StringResources.GetString(-999551194),
            ID = 1001,
            KeyGesture = new KeyGestureInfo()
            {
                Key = StringResources.GetString(-999551190),
                Modifiers = StringResources.GetString(-999551218),
            },
        };
        MenuItemCommand serviceToolWindowUnsafeCommand = new MenuItemCommand()
        {
            Text = StringResources.GetString(-999551110),
            ID = 1002,
            KeyGesture = new KeyGestureInfo()
            {
                Key = StringResources.GetString(-999551190),
                Modifiers = StringResources.GetString(-999551137),
            },
            IsVisible = false,
        };
        // Normal only shows an existing record, Single creates one if needed and makes it visible,
        // and Unsafe adds the window without making it visible.
        serviceToolWindowNormalCommand.Executed += this.Command_ShowNormal;
        serviceToolWindowSingleCommand.Executed += this.Command_ShowSingle;
        serviceToolWindowUnsafeCommand.Executed += this.Command_ShowUnsafe;

        this.blobStorageNode = new TreeExplorerNode(this.GetProject(), true);
        this.blobStorageNode.SetID(this.composeAccountNodeID(StringResources.GetString(-999551159)));
        this.blobStorageNode.SetName(StringResources.GetString(-999551159));
        this.blobStorageNode.SetNodeProvider(this);
        this.blobStorageNode.SetImage(CloudImages.CloudExplorerBlobStorageImage);
        this.blobStorageNode.SetIsSorted(true);
        this.blobStorageNode.SetContextMenu(new MenuItemGroup()
        {
            Priority = 100,
            ItemCommands = new MenuItemCommand[]
            {
                serviceToolWindowNormalCommand,
                serviceToolWindowSingleCommand,
                serviceToolWindowUnsafeCommand,
            },
        });
        this.AddChildNode(this.explorerConnectionNode, this.blobStorageNode);

        // The record is registered up front so the parameterless-flag ShowStorageTool overload can
        // find it; its UI is built lazily in AddToolWindow.
        var toolWindowInfo = new ServiceTypeWindow();
        toolWindowInfo.SetBaseNode(this.blobStorageNode);
        toolWindowInfo.SetStorageType(GoogleStorageServiceType.BlobStorage);
        this.toolWindowList.Add(toolWindowInfo);
    }

    private void Command_ShowNormal(object sender, MenuItemCommandExecutedEventArgs e) => this.ShowStorageTool(GoogleStorageServiceType.BlobStorage);

    private void Command_ShowSingle(object sender, MenuItemCommandExecutedEventArgs e) => this.ShowStorageTool(GoogleStorageServiceType.BlobStorage, false);

    private void Command_ShowUnsafe(object sender, MenuItemCommandExecutedEventArgs e) => this.ShowStorageTool(GoogleStorageServiceType.BlobStorage, true);

    /// <summary>
    /// Links the nodes both ways and registers the child; Dictionary.Add throws if another node
    /// already uses the same ID.
    /// </summary>
    private void AddChildNode(ITreeCloudExplorerNode parent, ITreeCloudExplorerNode child)
    {
        parent.Children.Add(child);
        child.Parent = parent;
        this.nodeDictionary.Add(child.ID, child);
    }

    /// <summary>
    /// Only BlobStorage is accepted; any other type throws before the list is searched. It returns
    /// the first record of that type, or creates, registers and returns a new one bound to the blob
    /// storage node.
    /// </summary>
    private ServiceTypeWindow GetTool(GoogleStorageServiceType serviceType)
    {
        TreeExplorerNode baseNode;

        switch (serviceType)
        {
            case GoogleStorageServiceType.BlobStorage:
                baseNode = this.blobStorageNode;
                break;
            default:
                throw new IndexOutOfRangeException(StringResources.GetString(-999551163));
        }

        var info = this.toolWindowList.Where(x => x.GetStorageType().Equals(serviceType)).FirstOrDefault(x => true);

        if (info != null)
        {
            return info;
        }

        info = new ServiceTypeWindow();
        info.SetBaseNode(baseNode);
        info.SetStorageType(serviceType);
        this.toolWindowList.Add(info);

        return info;
    }

    /// <summary>
    /// Only records currently shown in the shell match. The cast relies on AddToolWindow having
    /// stored a file management UI for blob storage.
    /// </summary>
    private void ShellEvents_ToolWindowActivated(object sender, ToolWindowActivatedEventArgs e)
    {
        var info = this.toolWindowList.Where(x => x.GetIsActive() && e.ToolWindow.Equals(x.GetToolWindow())).FirstOrDefault();

        if (info == null)
        {
            return;
        }

        switch (info.GetStorageType())
        {
            case GoogleStorageServiceType.BlobStorage:
                var fileManagementUI = (IFileManagementUI)info.GetUI();

                fileManagementUI.Focus();
                fileManagementUI.UpdatePropertiesEditor();
                break;
            default:
                throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Closing only hides the window. The UI and descriptor stay on the record, so showing it again
    /// reuses them.
    /// </summary>
    private void ShellEvents_ToolWindowCloseRequested(object sender, ToolWindowCloseRequestedEventArgs e)
    {
        var info = this.toolWindowList.Where(x => e.ToolWindow.Equals(x.GetToolWindow())).FirstOrDefault();

        if (info == null)
        {
            return;
        }

        this.HideToolWindow(info);
    }

    /// <summary>
    /// Returns at once when a UI already exists, so every show can call it. After an account change
    /// clears the UI, the next show rebuilds it.
    /// </summary>
    private void AddToolWindow(ServiceTypeWindow info)
    {
        if (info.GetUI() != null)
        {
            return;
        }

        CursorService.SetWaitCursor();
        switch (info.GetStorageType())
        {
            case GoogleStorageServiceType.BlobStorage:
                // The left panel browses the project's cloud storage and the right panel the local
                // file system. Each panel starts at its provider's root and gets a settings prefix
                // built from the project ID.
                var cloud = GoogleFileSystemFactory.GetProvider(this.GetProject());
                var local = LocalFileSystemFactory.GetProvider();
                var ui = FileManagementFactory.GetFileManagementUI();
                ui.SettingsPrefix = ((ISolutionItem)this.GetProject()).ID.ToString();

                ui.LeftPanel.FileSystemUI.FileSystemProvider = cloud;
                ui.LeftPanel.FileSystemUI.DefaultLocationID = cloud.GetRootNodeID();
                ui.LeftPanel.FileSystemUI.SettingsPrefix = string.Format(StringResources.GetString(-999551054), ((ISolutionItem)this.GetProject()).ID);

                ui.RightPanel.FileSystemUI.FileSystemProvider = local;
                ui.RightPanel.FileSystemUI.DefaultLocationID = local.GetRootNodeID();
                ui.RightPanel.FileSystemUI.SettingsPrefix = string.Format(StringResources.GetString(-999551069), ((ISolutionItem)this.GetProject()).ID);

                var toolWindow = new NodeDescriptor();
                // Uses the current nextAccountNodeIndex and then increments it, so a UI rebuilt
                // after an account change gets a different window ID from the previous one.
                toolWindow.SetID(this.composeAccountNodeID(string.Format(StringResources.GetString(-999551085), this.nextAccountNodeIndex++)));
                toolWindow.SetProviderNodeID(this.ProviderNodeID);
                toolWindow.SetParentNodeID(this.blobStorageNode.ID);
                toolWindow.SetTitle(info.CreateName(((ISolutionItem)this.GetProject()).Name, null));
                toolWindow.SetImage(CloudImages.CloudExplorerConnectionImage);
                toolWindow.SetContent(ui.UI);

                // Once stored, the non-null UI makes later AddToolWindow calls for this record
                // return early.
                info.SetUI(ui);
                info.SetToolWindow(toolWindow);
                break;
            default:
                throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// OrderByDescending on the bool puts active records first, so an already shown window wins.
    /// Unlike the other overloads, nothing happens when no record exists.
    /// </summary>
    private void ShowStorageTool(GoogleStorageServiceType serviceType)
    {
        var info = this.toolWindowList.Where(x => x.GetStorageType().Equals(serviceType)).OrderByDescending(x => x.GetIsActive()).FirstOrDefault();

        if (info != null)
        {
            this.ShowStorageTool(info, null, false);
        }
    }

    private void ShowStorageTool(GoogleStorageServiceType serviceType, bool keepHidden)
    {
        var info = this.GetTool(serviceType);

        if (info != null)
        {
            this.ShowStorageTool(info, null, keepHidden);
        }
    }

    /// <summary>
    /// The window is added to the shell only while the record is inactive, which avoids a double
    /// add. The positioning is applied only on that add. With keepHidden true the window is added
    /// but not brought into view.
    /// </summary>
    private void ShowStorageTool(ServiceTypeWindow info, ToolWindowPositioningInfo? positioning, bool keepHidden)
    {
        this.AddToolWindow(info);
        if (!info.GetIsActive())
        {
            this._shell.AddToolWindow(info.GetToolWindow());

            if (positioning.HasValue)
            {
                this._shell.SetToolWindowPositioning(info.GetToolWindow().ID, positioning.Value);
            }

            info.SetIsActive(true);
        }

        if (!keepHidden)
        {
            this._shell.MakeToolWindowVisible(info.GetToolWindow().ID);
        }
    }

    /// <summary>
    /// Only an active record is removed from the shell; its UI is kept for reuse.
    /// </summary>
    private void HideToolWindow(ServiceTypeWindow info)
    {
        if (info.GetIsActive())
        {
            this._shell.RemoveToolWindow(info.GetToolWindow().ID);

            info.SetIsActive(false);
        }
    }

    /// <summary>
    /// The order matters: ReInit snapshots the name and account, CreateNodeHierarchy needs the
    /// project, and then the shell events are hooked. With deferred true the provider is not
    /// registered with the explorer here; a null parentNode passes a null parent ID.
    /// </summary>
    public void AddUI(ICloudExplorerNode parentNode, bool deferred = false)
    {
        this.ReInit();

        this.CreateNodeHierarchy();

        this._shell.ToolWindowCloseRequested += this.ShellEvents_ToolWindowCloseRequested;
        this._shell.ToolWindowActivated += this.ShellEvents_ToolWindowActivated;

        if (!deferred)
        {
            this._cloudExplorerNodeProvider.AddNodeProvider(parentNode?.ID, this);
        }
    }

    /// <summary>
    /// Hides every window, unregisters the provider and unhooks the shell events. The UIs are only
    /// released by Dispose.
    /// </summary>
    public void RemoveUI()
    {
        foreach (var info in this.toolWindowList)
        {
            this.HideToolWindow(info);
        }

        this._cloudExplorerNodeProvider.RemoveNodeProvider(this);

        this._shell.ToolWindowActivated -= this.ShellEvents_ToolWindowActivated;
        this._shell.ToolWindowCloseRequested -= this.ShellEvents_ToolWindowCloseRequested;
    }

    /// <summary>
    /// These snapshots let ApplyItemChanges detect a rename or an account change.
    /// </summary>
    private void ReInit()
    {
        this.projectItemName = ((ISolutionItem)this.GetProject()).Name;
        this.accountName = ((IProjectPropertyGroupContainer)this.GetProject()).GetProperty(StringResources.GetString(-999548462));
    }

    /// <summary>
    /// SetSolutionItem runs first, so a non-project item throws before anything else changes. A new
    /// name renames the root node and the titles of active windows. A new account property drops
    /// every record's UI and descriptor, and active windows are reopened at their saved positions
    /// with a freshly built UI. ReInit then takes new snapshots.
    /// </summary>
    public void ApplyItemChanges(ISolutionItem item, out bool changed)
    {
        changed = false;

        this.SetSolutionItem(item);

        if (!((ISolutionItem)this.GetProject()).Name.Equals(this.projectItemName, StringComparison.Ordinal))
        {
            this.explorerConnectionNode.SetName(((ISolutionItem)this.GetProject()).Name);
            this._cloudExplorerNodeProvider.RefreshNode(this.explorerConnectionNode.ID);

            foreach (var info in this.toolWindowList)
            {
                if (info.GetIsActive())
                {
                    info.GetToolWindow().SetTitle(info.CreateName(((ISolutionItem)this.GetProject()).Name, null));
                    this._shell.RefreshToolWindow(info.GetToolWindow().ID);
                }
            }
        }

        if (!((IProjectPropertyGroupContainer)this.GetProject()).GetProperty(StringResources.GetString(-999548462)).Equals(this.accountName, StringComparison.Ordinal))
        {
            // positioning carries over between iterations, but it is read only for active records,
            // and each of those overwrites it first.
            ToolWindowPositioningInfo? positioning = null;

            foreach (var info in this.toolWindowList)
            {
                var isActive = info.GetIsActive();

                if (isActive)
                {
                    positioning = this._shell.GetToolWindowPositioning(info.GetToolWindow().ID);

                    this.HideToolWindow(info);
                }

                // Clearing both forces AddToolWindow to rebuild against the updated project.
                info.SetToolWindow(null);
                info.SetUI(null);

                if (isActive)
                {
                    this.ShowStorageTool(info, positioning, false);
                }
            }
        }

        this.ReInit();
    }

    /// <summary>
    /// Prefixes the supplied name with the project ID through a resource format string, which keeps
    /// node IDs distinct between projects.
    /// </summary>
    private string composeAccountNodeID(string projectItemName) => string.Format(StringResources.GetString(-999550979), ((ISolutionItem)this.GetProject()).ID, projectItemName);

    /// <summary>
    /// Ordinal prefix test against a string formatted from this project's ID.
    /// </summary>
    private bool isAccountNodeIDOfProject(string accountNodeID)
    {
        var insert = string.Format(StringResources.GetString(-999550993), ((ISolutionItem)this.GetProject()).ID);

        return accountNodeID.StartsWith(insert, StringComparison.Ordinal);
    }

    public string ProviderNodeID => this.composeAccountNodeID(StringResources.GetString(-999551794));

    /// <summary>
    /// The whole tree is built in memory by CreateNodeHierarchy, so children never need fetching.
    /// </summary>
    bool ICloudExplorerNodeProvider.IsChildNodesAvailableLocally => true;

    /// <summary>
    /// An unknown ID is handed to ThrowExceptionHelper; a known one yields the IDs of its children.
    /// </summary>
    public string[] GetChildNodeIDs(string id)
    {
        if (!this.nodeDictionary.TryGetValue(id, out var node))
        {
            ThrowExceptionHelper.ThrowIDNotFoundException(id);
        }

        return node.Children.Select(x => x.ID).ToArray();
    }

    /// <summary>
    /// Task.FromResult wraps a value that is already computed, so an exception from GetChildNodeIDs
    /// surfaces at the call, not through the task.
    /// </summary>
    Task<string[]> ICloudExplorerNodeProvider.GetChildNodeIDsAsync(string id) => Task.FromResult(this.GetChildNodeIDs(id));

    /// <summary>
    /// Unlike GetChildNodeIDs, an unknown ID returns null here.
    /// </summary>
    public ICloudExplorerNode GetNodeByID(string id)
    {
        ITreeCloudExplorerNode node = null;

        if (!this.nodeDictionary.TryGetValue(id, out node))
        {
            return null;
        }

        return node;
    }

    Task<ICloudExplorerNode> ICloudExplorerNodeProvider.GetNodeByIDAsync(string id) => Task.FromResult(this.GetNodeByID(id));

    public ICloudExplorerNodeProvider CloudExplorerNodeProvider => this;

    /// <summary>
    /// Disposes and clears every UI that implements IDisposable. Removing windows and unhooking
    /// events is left to RemoveUI.
    /// </summary>
    public void Dispose()
    {
        foreach (var info in this.toolWindowList)
        {
            if (info.GetUI() is IDisposable disposable)
            {
                disposable.Dispose();

                info.SetUI(null);
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "The method is suitable, it enumerates the child providers")]
    public ICloudUIProvider[] GetChildProviders() => new ICloudUIProvider[0];

    /// <summary>
    /// The root connection node, which is null until AddUI has built the hierarchy.
    /// </summary>
    public ICloudExplorerNode ProviderNode => this.explorerConnectionNode;
}
