/*
 * Exposes one Azure storage account project as a subtree in a cloud explorer and manages the tool
 * windows that open from it. AddUI caches project properties, builds a root node with blob, table
 * and queue child nodes plus a tool window record per service, and subscribes to tool window
 * manager events. Menu commands and copy requests create a window's UI on first use, add it to the
 * manager and track its open state in the record. ApplyItemChanges compares the project against
 * the cached properties and rebuilds, closes or renames windows. Whether the account is blob-only
 * is resolved lazily and persisted; it hides the table and queue nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Settings;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Tables.UI;
using JalvaDor.Contracts.Queues.UI;

internal sealed partial class AzureStorageCloudProvider : ICloudUIProvider, ICloudExplorerNodeProvider,
                                                         IDisposable
{
    public AzureStorageCloudProvider()
    {
        // Holds one ServiceToolWindowItem per service, created in CreateExplorerUIElements, plus
        // any created later by GetToolWindowInfo; every event handler finds its window by scanning
        // this list.
        toolWindows = new List<ServiceToolWindowItem>();
        // Maps node IDs to the root and its three children so explorer lookups by ID are exact,
        // case-sensitive ordinal matches.
        nodesById = new Dictionary<string, ITreeCloudExplorerNode>(8, StringComparer.Ordinal);
    }
    public ISolutionItem Item
    {
        get
        {
            return solutionItem;
        }
    }

    public void SetSolutionItem(ISolutionItem item)
    {
        // Only projects are accepted because GetProject casts Item back to IProject; any other
        // item throws ArgumentException and leaves the previous item in place.
        if (!(item is IProject))
            throw new ArgumentException();

        solutionItem = item;
    }

    private IProject GetProject()
    {
        return (IProject)Item;
    }
    private void CreateExplorerUIElements()
    {
        // Clearing first lets the tree be rebuilt; without it the Add calls below would throw
        // ArgumentException on the IDs already present.
        nodesById.Clear();
        CloudExplorerNode providerNode = new CloudExplorerNode(GetProject(), false);
        // The root ID is built from the same string as ProviderNodeID, so tool windows that record
        // ProviderNodeID point back to this node.
        providerNode.SetId(GetToolWindowID(StringTable.Get(1536783720)));
        providerNode.SetName(GetProject().Name);
        
        providerNode.SetProvider(this);
        providerNode.SetImage(imageResources.CloudExplorerConnectionImage);
        rootNode = providerNode;
        // The root goes into the lookup directly; children go through
        // AddTreeCloudExplorerToProvider, which also links them to their parent.
        nodesById.Add(rootNode.ID, rootNode);

        // Each service gets three commands with IDs 1000, 1001 and 1002; load is the default
        // action and unload starts hidden.
        MenuItemCommand blobsLoadCommand = new MenuItemCommand
                                               {
                                                   Text = StringTable.Get(1536783737),
                                                   IsDefault = true,
                                                   ID = 1000,
                                                   KeyGesture = new KeyGestureInfo
                                                                    {
                                                                        Key = StringTable.Get(1536783692)
                                                                    }
                                               };
        MenuItemCommand blobsReloadCommand = new MenuItemCommand
                                                 {
                                                     Text = StringTable.Get(1536783680),
                                                     ID = 1001,
                                                     KeyGesture = new KeyGestureInfo
                                                                      {
                                                                          Key = StringTable.Get(1536783692),
                                                                          Modifiers = StringTable.Get(1536783656)
                                                                      }
                                                 };
        MenuItemCommand blobsUnloadCommand = new MenuItemCommand
                                                 {
                                                     Text = StringTable.Get(1536783676),
                                                     ID = 1002,
                                                     KeyGesture = new KeyGestureInfo
                                                     {
                                                         Key = StringTable.Get(1536783692),
                                                         Modifiers = StringTable.Get(1536783646)
                                                     },
                                                    IsVisible = false
                                                 };
        blobsLoadCommand.Executed += BlobsLoadCommandExecuted;
        blobsReloadCommand.Executed += BlobsReloadCommandExecuted;
        blobsUnloadCommand.Executed += BlobsUnloadCommandExecuted;

        CloudExplorerNode blobsNode = new CloudExplorerNode(GetProject(), true);
        blobsNode.SetId(GetToolWindowID(StringTable.Get(1536783852)));
        blobsNode.SetName(StringTable.Get(1536783852));
        blobsNode.SetProvider(this);
        blobsNode.SetImage(imageResources.CloudExplorerBlobStorageImage);
        // Each service node is shown without an expand marker until the explorer asks for its
        // children.
        blobsNode.SetInitiallyDisplayAsLeaf(true);
        blobsNode.SetMenuItems(new MenuItemGroup { Priority = 100, ItemCommands = new MenuItemCommand[] { blobsLoadCommand,
                                                                                                 blobsReloadCommand,
                                                                                                 blobsUnloadCommand} });
        blobStorageNode = blobsNode;
        AddTreeCloudExplorerToProvider(rootNode, blobStorageNode);
        // The record is bound to the node and the service type but gets no UI or window yet;
        // CreateAzureStorageToolWindow fills those in on first use.
        ServiceToolWindowItem blobsToolWindowInfo = new ServiceToolWindowItem();
        blobsToolWindowInfo.Init(blobStorageNode);
        blobsToolWindowInfo.Init(AzureStorageServiceType.Blob);
        toolWindows.Add(blobsToolWindowInfo);
        MenuItemCommand tablesLoadCommand = new MenuItemCommand
                                          {
                                              Text = StringTable.Get(1536783737),
                                              IsDefault = true,
                                              ID = 1000,
                                              KeyGesture = new KeyGestureInfo
                                                               {
                                                                   Key = StringTable.Get(1536783692)
                                                               }
                                          };
        MenuItemCommand tablesReloadCommand = new MenuItemCommand
                                            {
                                                Text = StringTable.Get(1536783680),
                                                ID = 1001,
                                                KeyGesture = new KeyGestureInfo
                                                                 {
                                                                     Key = StringTable.Get(1536783692),
                                                                     Modifiers = StringTable.Get(1536783656)
                                                                 }
                                            };
        MenuItemCommand tablesUnloadCommand = new MenuItemCommand
                                            {
                                                Text = StringTable.Get(1536783840),
                                                ID = 1002,
                                                KeyGesture = new KeyGestureInfo
                                                {
                                                    Key = StringTable.Get(1536783692),
                                                    Modifiers = StringTable.Get(1536783646)
                                                },
                                                IsVisible = false
                                            };
        tablesLoadCommand.Executed += TablesLoadCommandExecuted;
        tablesReloadCommand.Executed += TablesReloadCommandExecuted;
        tablesUnloadCommand.Executed += TablesUnloadCommandExecuted;

        CloudExplorerNode tablesNode = new CloudExplorerNode(GetProject(), true);
        tablesNode.SetId(GetToolWindowID(StringTable.Get(1536783811)));
        tablesNode.SetName(StringTable.Get(1536783811));
        tablesNode.SetProvider(this);
        tablesNode.SetImage(imageResources.CloudExplorerTableStorageImage);
        tablesNode.SetInitiallyDisplayAsLeaf(true);
        tablesNode.SetMenuItems(new MenuItemGroup { Priority = 100, ItemCommands = new MenuItemCommand[] { tablesLoadCommand,
                                                                                                   tablesReloadCommand,
                                                                                                   tablesUnloadCommand} });
        tableStorageNode = tablesNode;
        AddTreeCloudExplorerToProvider(rootNode, tableStorageNode);
        ServiceToolWindowItem tablesToolWindowInfo = new ServiceToolWindowItem();
        tablesToolWindowInfo.Init(tableStorageNode);
        tablesToolWindowInfo.Init(AzureStorageServiceType.Table);
        toolWindows.Add(tablesToolWindowInfo);

        MenuItemCommand queuesLoadCommand = new MenuItemCommand
                                                {
                                                    Text = StringTable.Get(1536783737),
                                                    IsDefault = true,
                                                    ID = 1000,
                                                    KeyGesture = new KeyGestureInfo
                                                    {
                                                        Key = StringTable.Get(1536783692)
                                                    }
                                                };
        MenuItemCommand queuesReloadCommand = new MenuItemCommand
                                                  {
                                                      Text = StringTable.Get(1536783680),
                                                      ID = 1001,
                                                      KeyGesture = new KeyGestureInfo
                                                      {
                                                          Key = StringTable.Get(1536783692),
                                                          Modifiers = StringTable.Get(1536783656)
                                                      }
                                                  };
        MenuItemCommand queuesUnloadCommand = new MenuItemCommand
                                                  {
                                                      Text = StringTable.Get(1536783840),
                                                      ID = 1002,
                                                      KeyGesture = new KeyGestureInfo
                                                      {
                                                          Key = StringTable.Get(1536783692),
                                                          Modifiers = StringTable.Get(1536783646)
                                                      },
                                                      IsVisible = false
                                                  };
        queuesLoadCommand.Executed += QueuesLoadCommandExecuted;
        queuesReloadCommand.Executed += QueuesReloadCommandExecuted;
        queuesUnloadCommand.Executed += QueuesUnloadCommandExecuted;

        CloudExplorerNode queuesNode = new CloudExplorerNode(GetProject(), true);
        queuesNode.SetId(GetToolWindowID(StringTable.Get(1536783824)));
        queuesNode.SetName(StringTable.Get(1536783824));
        queuesNode.SetProvider(this);
        queuesNode.SetImage(imageResources.CloudExplorerQueueStorageImage);
        queuesNode.SetInitiallyDisplayAsLeaf(true);
        queuesNode.SetMenuItems(new MenuItemGroup { Priority = 100, ItemCommands = new MenuItemCommand[] { queuesLoadCommand,
                                                                                                   queuesReloadCommand,
                                                                                                   queuesUnloadCommand} });
        queueStorageNode = queuesNode;
        AddTreeCloudExplorerToProvider(rootNode, queueStorageNode);
        ServiceToolWindowItem queuesToolWindowInfo = new ServiceToolWindowItem();
        queuesToolWindowInfo.Init(queueStorageNode);
        queuesToolWindowInfo.Init(AzureStorageServiceType.Queue);
        toolWindows.Add(queuesToolWindowInfo);
    }

    private void QueuesLoadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        LoadToolWindow(AzureStorageServiceType.Queue);
    }

    private void QueuesReloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        // Reload passes isNew false, so the window is shown after it is created or refreshed.
        ReloadToolWindow(AzureStorageServiceType.Queue, false);
    }

    private void QueuesUnloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        // With isNew true, ReloadToolWindow creates and adds the window and refreshes its list but
        // does not bring it to the front.
        ReloadToolWindow(AzureStorageServiceType.Queue, true);
    }

    private void TablesLoadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        LoadToolWindow(AzureStorageServiceType.Table);
    }

    private void TablesReloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ReloadToolWindow(AzureStorageServiceType.Table, false);
    }

    private void TablesUnloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ReloadToolWindow(AzureStorageServiceType.Table, true);
    }

    private void BlobsLoadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        LoadToolWindow(AzureStorageServiceType.Blob);
    }

    private void BlobsReloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ReloadToolWindow(AzureStorageServiceType.Blob, false);
    }

    private void BlobsUnloadCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ReloadToolWindow(AzureStorageServiceType.Blob, true);
    }

    private void AddTreeCloudExplorerToProvider(ITreeCloudExplorerNode parent, ITreeCloudExplorerNode child)
    {
        // Sets both directions of the link and registers the child, so GetNodeByIDAsync can find
        // it and GetChildNodeIDsAsync can list it under the parent; a duplicate child ID throws
        // from Add.
        parent.Children.Add(child);
        child.Parent = parent;
        nodesById.Add(child.ID, child);
    }

    public void AddUI(ICloudExplorerNode parentNode, bool isDynamicLoaded = false)
    {
        // Properties are cached before the tree exists, so a later ApplyItemChanges has a baseline
        // to compare against.
        ReadProperties();
        CreateExplorerUIElements();
        // These subscriptions receive events for every tool window; the handlers skip windows not
        // in toolWindows and the copy handler skips other projects.
        toolWindowManager.ToolWindowCloseRequested += ShellSolutionClosing;
        toolWindowManager.ToolWindowActivated += ShellSolutionActivated;
        toolWindowManager.ToolWindowCopyRequested += ShellUICopySolutionRequested;
        // A dynamically loaded provider is not registered with explorerNodeRegistry here;
        // otherwise it is registered under parentNode's ID, or under null when parentNode is null.
        if (!isDynamicLoaded)
        {
            explorerNodeRegistry.AddNodeProvider(parentNode?.ID, this);
        }
    }

    /// <summary>
    /// Returns the first record for the service whose StorageName is null, creating and appending a
    /// new one bound to that service's node if none exists; types other than blob, table and queue
    /// throw before the search.
    /// </summary>
    private ServiceToolWindowItem GetToolWindowInfo(AzureStorageServiceType serviceType)
    {
        CloudExplorerNode parent;
        switch (serviceType)
        {
            case AzureStorageServiceType.Blob:
                {
                    parent = blobStorageNode;
                    break;
                }
            case AzureStorageServiceType.Table:
                {
                    parent = tableStorageNode;
                    break;
                }
            case AzureStorageServiceType.Queue:
                {
                    parent = queueStorageNode;
                    break;
                }
            default:
                throw new IndexOutOfRangeException(StringTable.Get(1536783781));
        }
        // Records created in this class never set StorageName, so in practice this finds the
        // record built by CreateExplorerUIElements.
        ServiceToolWindowItem toolWindowInfo = toolWindows.Where(o => o.GetServiceType() == serviceType).FirstOrDefault(o => (o.StorageName == null));
        if (toolWindowInfo != null)
        {
            return toolWindowInfo;
        }
        ServiceToolWindowItem newToolWindowInfo = new ServiceToolWindowItem();
        newToolWindowInfo.Init(parent);
        newToolWindowInfo.Init(serviceType);
        toolWindowInfo = newToolWindowInfo;
        toolWindows.Add(toolWindowInfo);
        return toolWindowInfo;
    }
    private void ShellUICopySolutionRequested(object sender, ToolWindowCopyRequestedEventArgs e)
    {
        // Copy requests reach every provider, so those for another project are ignored.
        if (!GetProject().ID.Equals(e.ProjectID))
        {
            return;
        }
        ServiceToolWindowItem toolWindowInfo;
        object[] parameters = e.Parameters;
        // The request must carry exactly two strings: a service type token and the name of the
        // table namespace or queue to open.
        if (parameters == null || parameters.Length != 2 || !(parameters[0] is string) || !(parameters[1] is string))
        {
            throw new InvalidOperationException();
        }
        AzureStorageServiceType toolWindowType;
        string storageName;
        string toolWindowTypeText = (string)parameters[0];
        storageName = (string)parameters[1];
        // Only queue and table tokens are accepted; blob requests and unknown tokens throw
        // ArgumentOutOfRangeException.
        if (toolWindowTypeText == StringTable.Get(1536783800))
        {
            toolWindowType = AzureStorageServiceType.Queue;
        }
        else if (toolWindowTypeText == StringTable.Get(1536783756))
        {
            toolWindowType = AzureStorageServiceType.Table;
        }
        else
            throw new ArgumentOutOfRangeException(StringTable.Get(1536783744));
        toolWindowInfo = GetToolWindowInfo(toolWindowType);
        if (toolWindowInfo.GetToolWindowUI() == null)
        {
            // A new UI is created with the name so it opens on it; if the UI already exists it is
            // reused and the switch below opens the name in it.
            CreateAzureStorageToolWindow(toolWindowInfo, storageName);
        }
        switch (toolWindowType)
        {
            case AzureStorageServiceType.Table:
                ((ITablesUI)toolWindowInfo.GetToolWindowUI()).OpenNamespace(storageName);
                break;
            case AzureStorageServiceType.Queue:
                ((IQueuesUI)toolWindowInfo.GetToolWindowUI()).OpenQueue(storageName);
                break;
        }

        // The window is added to the manager only once; SetOpenStatus keeps the record in step so
        // later unloads remove it exactly once.
        if (!toolWindowInfo.IsOpened())
        {
            toolWindowManager.AddToolWindow(toolWindowInfo.GetToolWindow());
            toolWindowInfo.SetOpenStatus(true);
        }
        
        toolWindowManager.MakeToolWindowVisible(toolWindowInfo.GetToolWindow().ID);
    }

    private void ShellSolutionActivated(object sender, ToolWindowActivatedEventArgs e)
    {
        // Records whose window is not yet created have a null window; the null-conditional turns
        // that into no match instead of an exception.
        ServiceToolWindowItem toolWindowInfo = 
                (from tw in toolWindows
               where tw.GetToolWindow()?.ID == e.ID
               select tw).FirstOrDefault();
        if (toolWindowInfo == null)
        {
            return;
        }
        // The cast relies on the UI type stored per service in CreateAzureStorageToolWindow: file
        // management for blobs, tables UI and queues UI for the others.
        switch (toolWindowInfo.GetServiceType())
        {
            case AzureStorageServiceType.Blob:
                {
                    IFileManagementUI fmUI = (IFileManagementUI)toolWindowInfo.GetToolWindowUI();
                    fmUI.Focus();
                    fmUI.UpdatePropertiesEditor();
                    break;
                }
            case AzureStorageServiceType.Table:
                {
                    ITablesUI tablesUI = (ITablesUI)toolWindowInfo.GetToolWindowUI();
                    tablesUI.Focus();
                    tablesUI.UpdatePropertiesEditor();
                    break;
                }
            case AzureStorageServiceType.Queue:
                {
                    IQueuesUI queuesUI = (IQueuesUI)toolWindowInfo.GetToolWindowUI();
                    // The queue UI only takes focus; it has no properties editor update here.
                    queuesUI.Focus();
                    break;
                }
            default:
                throw new IndexOutOfRangeException();
        }
    }

    private void ShellSolutionClosing(object sender, ToolWindowCloseRequestedEventArgs e)
    {
        ServiceToolWindowItem toolWindowInfo = (from tw in toolWindows
                                                where tw.GetToolWindow()?.ID == e.ToolWindowID
                                                select tw).FirstOrDefault();
        if (toolWindowInfo == null)
        {
            return;
        }
        // Closing removes the window from the manager but keeps its UI and window objects in the
        // record, so reopening reuses them.
        UnloadAzureStorageToolWindow(toolWindowInfo);
    }

    private void CreateAzureStorageToolWindow(ServiceToolWindowItem toolWindowInfo)
    {
        // Returns at once if the UI exists, which makes this safe to call before every show in
        // ReloadToolWindow.
        if (toolWindowInfo.GetToolWindowUI() != null)
        {
            return;
        }
        waitCursorService.SetWaitCursor();
        switch (toolWindowInfo.GetServiceType())
        {
            case AzureStorageServiceType.Blob:
                {
                    IAzureBlobFileSystemProvider azureFSProvider = azureFileSystemProviders.GetBlobsProvider(GetProject());
                    ILocalFileSystemProvider localFSProvider = localFileSystemProviders.GetProvider();
                    IFileManagementUI fmUI = fileManagementFactory.GetFileManagementUI();
                    // The left panel browses the project's blob storage and the right panel the
                    // local file system; each panel gets its own project-scoped settings prefix so
                    // their saved state stays separate.
                    fmUI.SettingsPrefix = GetProject().ID.ToString();
                    fmUI.LeftPanel.FileSystemUI.FileSystemProvider = azureFSProvider;
                    fmUI.LeftPanel.FileSystemUI.DefaultLocationID = azureFSProvider.GetRootNodeID();
                    fmUI.LeftPanel.FileSystemUI.SettingsPrefix = string.Format(StringTable.Get(1536783466), GetProject().ID);
                    fmUI.RightPanel.FileSystemUI.FileSystemProvider = localFSProvider;
                    fmUI.RightPanel.FileSystemUI.DefaultLocationID = localFSProvider.GetRootNodeID();
                    fmUI.RightPanel.FileSystemUI.SettingsPrefix = string.Format(StringTable.Get(1536783481), GetProject().ID);
                    DefaultToolWindow toolWindow = new DefaultToolWindow();
                    // fileCounter is incremented after use, so each created blob window gets a new
                    // ID suffix within the project, for example 0, then 1 after the record is
                    // rebuilt.
                    toolWindow.SetID(GetToolWindowID(string.Format(StringTable.Get(1536783433), fileCounter++)));
                    toolWindow.SetProviderID(ProviderNodeID);
                    toolWindow.SetServiceID(blobStorageNode.ID);
                    toolWindow.SetHeader(toolWindowInfo.GetToolWindowText(GetProject().Name, null));
                    toolWindow.SetImage(imageResources.CloudExplorerConnectionImage);
                    toolWindow.SetUI(fmUI.UI);
                    toolWindowInfo.Init(fmUI);
                    toolWindowInfo.Init(toolWindow);
                    break;
                }
            case AzureStorageServiceType.Table:
                {
                    // Tables and queues are built by the overload with no name to open, so they
                    // start on their list view.
                    CreateAzureStorageToolWindow(toolWindowInfo, null);
                    break;
                }
            case AzureStorageServiceType.Queue:
                {
                    CreateAzureStorageToolWindow(toolWindowInfo, null);
                    break;
                }
            default:
                throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Builds a table or queue UI and its tool window and stores both in the record; unlike the
    /// single-argument overload it does not check for an existing UI, so callers check first.
    /// </summary>
    private void CreateAzureStorageToolWindow(ServiceToolWindowItem toolWindowInfo, string tableStorageName)
    {
        switch (toolWindowInfo.GetServiceType())
        {
            case AzureStorageServiceType.Table:
                {
                    ITablesUI tablesUI = tablesUiFactory.GetTablesUI();
                    tablesUI.SettingsPrefix = GetProject().ID.ToString();
                    if (tableStorageName != null)
                    {
                        // The named namespace is opened before TablesProvider is assigned and
                        // before the title handler is attached.
                        tablesUI.OpenNamespace(tableStorageName);
                    }
                    tablesUI.TablesProvider = tableProviders.GetProvider(GetProject());
                    // Subscribed so that the window header follows the UI's title suffix;
                    // ToolWindowTitleSuffixChanged finds the record by this UI instance.
                    tablesUI.TitleSuffixChanged += ToolWindowTitleSuffixChanged;
                    DefaultToolWindow toolWindow = new DefaultToolWindow();
                    toolWindow.SetID(GetToolWindowID(string.Format(StringTable.Get(1536783407), tableCounter++)));
                    toolWindow.SetProviderID(ProviderNodeID);
                    toolWindow.SetServiceID(tableStorageNode.ID);
                    // The header combines the project name with the UI's current title suffix.
                    toolWindow.SetHeader(toolWindowInfo.GetToolWindowText(GetProject().Name, tablesUI.TitleSuffix));
                    toolWindow.SetImage(imageResources.CloudExplorerConnectionImage);
                    toolWindow.SetUI(tablesUI.UI);
                    toolWindowInfo.Init(toolWindow);
                    toolWindowInfo.Init(tablesUI);
                    break;
                }
            case AzureStorageServiceType.Queue:
                {
                    IQueuesUI queuesUI = queuesUiFactory.GetQueueSystemUI();
                    queuesUI.SettingsPrefix = GetProject().ID.ToString();
                    if (tableStorageName != null)
                    {
                        queuesUI.OpenQueue(tableStorageName);
                    }
                    queuesUI.QueuesProvider = queueProviders.GetProvider(GetProject());
                    queuesUI.TitleSuffixChanged += ToolWindowTitleSuffixChanged;
                    DefaultToolWindow toolWindow = new DefaultToolWindow();
                    // queueCounter is separate from tableCounter and fileCounter, so each service
                    // numbers its window IDs independently.
                    toolWindow.SetID(GetToolWindowID(string.Format(StringTable.Get(1536783409), queueCounter++)));
                    toolWindow.SetProviderID(ProviderNodeID);
                    toolWindow.SetServiceID(queueStorageNode.ID);
                    toolWindow.SetHeader(toolWindowInfo.GetToolWindowText(GetProject().Name, queuesUI.TitleSuffix));
                    toolWindow.SetImage(imageResources.CloudExplorerConnectionImage);
                    toolWindow.SetUI(queuesUI.UI);
                    toolWindowInfo.Init(toolWindow);
                    toolWindowInfo.Init(queuesUI);
                    break;
                }
            default:
                throw new IndexOutOfRangeException(StringTable.Get(1536783781));
        }
    }

    private void ToolWindowTitleSuffixChanged(object sender, string e)
    {
        // The sender is matched by reference against the stored UI objects, so only UIs created by
        // this provider are found.
        ServiceToolWindowItem toolWindowInfo = (from ti in toolWindows where sender == ti.GetToolWindowUI() select ti).FirstOrDefault();
        // Closed windows are not re-headed; they get a fresh header only when rebuilt after a
        // property change.
        if (toolWindowInfo != null && toolWindowInfo.IsOpened())
        {
            toolWindowInfo.GetToolWindow().SetHeader(toolWindowInfo.GetToolWindowText(GetProject().Name, e));
            toolWindowManager.RefreshToolWindow(toolWindowInfo.GetToolWindow().ID);
        }
    }

    private void LoadToolWindow(AzureStorageServiceType serviceType)
    {
        // Among the service's records with no StorageName, open ones sort first because descending
        // order puts true before false, so load reuses a visible window before a closed one; with
        // no match nothing happens.
        ServiceToolWindowItem toolWindowInfo = (from tw
                                                in toolWindows
                                                where tw.GetServiceType() == serviceType && tw.StorageName == null
                                                orderby tw.IsOpened() descending
                                                select tw).FirstOrDefault();
        if (toolWindowInfo != null)
        {
            ReloadToolWindow(toolWindowInfo, null, false);
        }
    }

    private void ReloadToolWindow(AzureStorageServiceType serviceType, bool isNew)
    {
        // GetToolWindowInfo either returns an existing record, creates one, or throws for an
        // unknown type.
        ServiceToolWindowItem toolWindowInfo = GetToolWindowInfo(serviceType);
        if (toolWindowInfo != null)
        {
            ReloadToolWindow(toolWindowInfo, null, isNew);
        }
    }

    private void ReloadToolWindow(ServiceToolWindowItem toolWindowInfo, ToolWindowPositioningInfo? tooltWindowPositioningInfo, bool isNew)
    {
        // Creates the UI and window on first use only; a closed window's existing UI is re-added
        // unchanged.
        CreateAzureStorageToolWindow(toolWindowInfo);
        if (!toolWindowInfo.IsOpened())
        {
            toolWindowManager.AddToolWindow(toolWindowInfo.GetToolWindow());
            // The saved position is applied only when the window is added here, which is how
            // ApplyItemChanges puts a rebuilt window back where it was.
            if (tooltWindowPositioningInfo != null)
            {
                toolWindowManager.SetToolWindowPositioning(toolWindowInfo.GetToolWindow().ID, tooltWindowPositioningInfo.Value);
            }
            toolWindowInfo.SetOpenStatus(true);
        }
        // Table and queue windows are switched to their list views every time; blob windows keep
        // their current location.
        switch (toolWindowInfo.GetServiceType())
        {
            case AzureStorageServiceType.Table:
                {

                    ((ITablesUI)toolWindowInfo.GetToolWindowUI()).OpenNamespaces();
                    break;
                }
            case AzureStorageServiceType.Queue:
                {
                    ((IQueuesUI)toolWindowInfo.GetToolWindowUI()).OpenQueueList();
                    break;
                }
        }
        // Skipped for isNew, so the window is added to the manager without being brought to the
        // front.
        if (!isNew)
        {
            toolWindowManager.MakeToolWindowVisible(toolWindowInfo.GetToolWindow().ID);
        }
    }

    private void UnloadAzureStorageToolWindow(ServiceToolWindowItem toolWindowInfo)
    {
        // Only open windows are removed, so calling this twice, or for a never-opened record, does
        // nothing.
        if (toolWindowInfo.IsOpened())
        {
            toolWindowManager.RemoveToolWindow(toolWindowInfo.GetToolWindow().ID);

            toolWindowInfo.SetOpenStatus(false);
        }
    }

    public void RemoveUI()
    {
        // Every record is closed, but the records, their UIs and the node tree stay; Dispose
        // releases the UIs.
        foreach (ServiceToolWindowItem toolWindowInfo in toolWindows)
        {
            UnloadAzureStorageToolWindow(toolWindowInfo);
        }
        explorerNodeRegistry.RemoveNodeProvider(this);
        toolWindowManager.ToolWindowActivated -= ShellSolutionActivated;
        toolWindowManager.ToolWindowCloseRequested -= ShellSolutionClosing;
        toolWindowManager.ToolWindowCopyRequested -= ShellUICopySolutionRequested;
    }

    /// <summary>
    /// Read properties from project
    /// </summary>
    private void ReadProperties()
    {
        cachedProjectName = GetProject().Name;
        cachedPropertyValue = GetProject().GetProperty(StringTable.Get(1536783387));
        cachedCdnEndpoint = GetProject().GetCdnEndpoint();
        // A missing blob-only flag is cached as false, matching how ApplyItemChanges reads it for
        // comparison.
        cachedIsBlobStorage = GetProject().GetIsBlobStorage() ?? false;
    }

    public void ApplyItemChanges(ISolutionItem item, out bool isSaved)
    {
        isSaved = false;
        // The new item replaces the old one first, so every GetProject call below reads the
        // changed project while the cached fields still hold the old values.
        SetSolutionItem(item);
        bool isToolWindowDepricated = false;
        string newCdnEndpoint;
        bool newStorageAccountType = GetProject().GetIsBlobStorage() ?? false;
        // When the blob-only flag changes to true, table and queue windows are closed first; they
        // are then not open in the rebuild loop below and stay closed.
        if (newStorageAccountType != cachedIsBlobStorage)
        {
            foreach (ServiceToolWindowItem toolWindowInfo in toolWindows)
            {
                if (newStorageAccountType && toolWindowInfo.GetServiceType() != AzureStorageServiceType.Blob)
                {
                    UnloadAzureStorageToolWindow(toolWindowInfo);
                }
            }

            // Only a blob-only flag change sets isSaved; the property and CDN checks below only
            // trigger a rebuild.
            isSaved = true;
            isToolWindowDepricated = true;
        }
        if (!isToolWindowDepricated)
        {
            newCdnEndpoint = GetProject().GetCdnEndpoint();
            // A rebuild is needed when the tracked property differs or the CDN endpoint was added,
            // removed or changed; two null endpoints count as unchanged.
            if (!GetProject().GetProperty(StringTable.Get(1536783387)).Equals(cachedPropertyValue, StringComparison.Ordinal) ||
                (newCdnEndpoint == null && cachedCdnEndpoint != null) ||
                (newCdnEndpoint != null && !newCdnEndpoint.Equals(cachedCdnEndpoint, StringComparison.Ordinal)))
            {
                isToolWindowDepricated = true;
            }
        }

        if (isToolWindowDepricated)
        {
            ToolWindowPositioningInfo? toolWindowPositioningInfo = null;
            foreach (ServiceToolWindowItem toolWindowInfo in toolWindows)
            {
                // For each open window the position is captured before removal, both objects are
                // cleared so CreateAzureStorageToolWindow builds new ones from the changed
                // project, and the window is reopened at that position; closed records are only
                // cleared.
                bool isToolWindowAlive = toolWindowInfo.IsOpened();
                if (isToolWindowAlive)
                {
                    toolWindowPositioningInfo = toolWindowManager.GetToolWindowPositioning(toolWindowInfo.GetToolWindow().ID);
                    UnloadAzureStorageToolWindow(toolWindowInfo);
                }
                toolWindowInfo.Init((DefaultToolWindow)null);
                toolWindowInfo.Init((object)null);
                if (isToolWindowAlive)
                {
                    ReloadToolWindow(toolWindowInfo, toolWindowPositioningInfo, false);
                }
            }
        }

        if (!GetProject().Name.Equals(cachedProjectName, StringComparison.Ordinal))
        {
            rootNode.SetName(GetProject().Name);
            explorerNodeRegistry.RefreshNode(rootNode.ID);
            // Rebuilt windows already took the new name from GetProject, so only a rename without
            // a rebuild needs headers rewritten; those headers get a null suffix.
            if (!isToolWindowDepricated)
            {
                foreach (ServiceToolWindowItem tooltWindowInfo in toolWindows)
                {
                    if (tooltWindowInfo.IsOpened())
                    {
                        tooltWindowInfo.GetToolWindow().SetHeader(tooltWindowInfo.GetToolWindowText(GetProject().Name, null));
                        toolWindowManager.RefreshToolWindow(tooltWindowInfo.GetToolWindow().ID);
                    }
                }
            }
        }

        // Re-caching last makes the next call compare against the values just applied.
        ReadProperties();
    }

    private string GetToolWindowID(string toolWindowID)
    {
        // Prefixes the given name with the project ID, so node and tool window IDs from different
        // projects do not collide.
        return string.Format(StringTable.Get(1536783586), GetProject().ID, toolWindowID);
    }

    /// <summary>
    /// Gets provider ID
    /// </summary>
    public string ProviderNodeID
    {
        get
        {
            return GetToolWindowID(StringTable.Get(1536783720));
        }
    }

    /// <summary>
    /// Determines if child nodes are available locally
    /// </summary>
    public bool IsChildNodesAvailableLocally
    {
        get
        {
            // True once the blob-only flag is known from the project property or the settings
            // store, so listing children needs no service call.
            return GetIsBlobStorage() != null;
        }
    }

    string[] ICloudExplorerNodeProvider.GetChildNodeIDs(string parentID)
    {
        // Blocks on the async version; its awaits use ConfigureAwait(false), so their
        // continuations do not need the caller's synchronization context, and failures surface
        // wrapped in AggregateException.
        return GetChildNodeIDsAsync(parentID).Result;
    }
    public async Task<string[]> GetChildNodeIDsAsync(string parentID)
    {
        ITreeCloudExplorerNode parentNode;
        if (!nodesById.TryGetValue(parentID, out parentNode))
        {
            // An unknown parent ID is reported through the shared helper instead of returning an
            // empty list.
            JalvaDor.Contracts.ThrowExceptionHelper.ThrowIDNotFoundException(parentID);
        }
        IEnumerable<string> result = from ten in parentNode.Children select ten.ID;
        // For a blob-only account only the blob node is listed; for example, root children blobs,
        // tables and queues become just blobs.
        if (await EnsureConnectionStringAsync().ConfigureAwait(false))
        {
            result = result.Where(IsProvider);
        }
        return result.ToArray();
    }

    private string GetStorageAccountTypePropertyName()
    {
        // The settings key is scoped by project ID, so each project's cached flag is stored
        // separately.
        return string.Format(StringTable.Get(1536783586), GetProject().ID, 
                             StringTable.Get(1536783563));
    }

    private bool? GetIsBlobStorage()
    {
        // The project property takes precedence; the settings store value written by
        // SetIsBlobStorage is used only when the project has none, and null means unknown.
        string isBlobStorageString = GetProject().GetProperty(StringTable.Get(1536783563)) ??
            settingsStore.Value.GetValue(GetStorageAccountTypePropertyName());
        if (isBlobStorageString == null)
        {
            return null;
        }
        // The text is lowercased before comparing, so values written as True or False by
        // SetIsBlobStorage are read back correctly.
        return isBlobStorageString.ToLower() == StringTable.Get(1536783575);
    }

    private void SetIsBlobStorage(bool? flag)
    {
        // bool.ToString writes True or False; a null flag writes null.
        settingsStore.Value.SetValue(GetStorageAccountTypePropertyName(), flag?.ToString());
    }

    private async Task<bool> EnsureConnectionStringAsync()
    {
        bool isBlobConnection = false;
        bool? res = GetIsBlobStorage();
        if (res != null)
        {
            // A known flag is returned without building a connection string or calling the
            // service.
            isBlobConnection = (bool)res;
            return isBlobConnection;
        }
        string connectionString = connectionService.Value.MakeConnectionString(
                                 connectionService.Value.GetConnectionData(GetProject()));
        // Asks the connection service whether the account is blob-only; a null answer is not
        // persisted and yields false, so the next call asks again.
        res = await connectionService.Value.IsBlobStorageConnection(connectionString).ConfigureAwait(false);
        if (res != null)
        {
            isBlobConnection = (bool)res;
            SetIsBlobStorage(isBlobConnection);
        }
        return isBlobConnection;
    }

    /// <summary>
    /// Gets cloud explorer node based on provided node ID
    /// </summary>
    /// <param name="id">Node ID</param>
    /// <returns>Cloud explorer node or null</returns>
    ICloudExplorerNode ICloudExplorerNodeProvider.GetNodeByID(string id)
    {
        // Blocks on the async lookup in the same way as GetChildNodeIDs.
        return GetNodeByIDAsync(id).Result;
    }
    public async Task<ICloudExplorerNode> GetNodeByIDAsync(string id)
    {
        ITreeCloudExplorerNode node;
        if (!nodesById.TryGetValue(id, out node))
        {
            // Unknown IDs return null instead of throwing, unlike GetChildNodeIDsAsync.
            return null;
        }
        // for Queue Storage and Table Storage
        if (node != blobStorageNode && node != rootNode &&
            await EnsureConnectionStringAsync().ConfigureAwait(false))
        {
            return null;
        }
        return node;
    }

    /// <summary>
    /// Gets cloud explorer node provider
    /// </summary>
    public ICloudExplorerNodeProvider CloudExplorerNodeProvider
    {
        get
        {
            return this;
        }
    }


    public void Dispose()
    {
        foreach (ServiceToolWindowItem toolWindowInfo in toolWindows)
        {
            // Only UIs that implement IDisposable are released and cleared from the record; tool
            // windows stay registered with the manager.
            IDisposable disposable = toolWindowInfo.GetToolWindowUI() as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
                toolWindowInfo.Init((object)null);
            }
        }
    }
    public ICloudUIProvider[] GetChildProviders()
    {
        // This provider has no nested providers.
        return new ICloudUIProvider[] { };
    }
    public ICloudExplorerNode ProviderNode
    {
        get { return rootNode; }
    }

    private bool IsProvider(string nodeID)
    {
        // Used as the child filter for blob-only accounts; it matches only the blob node's ID,
        // compared ordinally.
        return nodeID.Equals(blobStorageNode.ID, StringComparison.Ordinal);
    }
}
