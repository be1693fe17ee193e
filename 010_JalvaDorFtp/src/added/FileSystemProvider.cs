// Added: the FTP connection in the Cloud Explorer, lost from the first commit (FtpCloudUIProviderFactory creates it;
// CloudTreeNode, ToolWindow and ViewState are its parts): one node for the connection, whose default command opens
// the connection's tool window, a file management UI with the FTP server on the left and the local disk on the right.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Ftp.Contracts.UI;

internal sealed class FileSystemProvider : ICloudUIProvider, ICloudExplorerNodeProvider, IDisposable
{
    const string ServiceID = "FTP";

    [Import]
    ICloudExplorerService cloudExplorer;

    [Import]
    IToolWindowsService toolWindows;

    [Import]
    IFileManagementUIService fileManagementUIService;

    [Import]
    IFtpCloudConnectionUIService connectionUIService;

    [Import]
    IFtpFileSystemService ftpFileSystemService;

    [Import]
    ILocalFileSystemService localFileSystemService;

    readonly ViewState view = new ViewState();
    FtpConnectionData connectionData;

    public IProject Project { get; set; }

    public ISolutionItem Item => Project;

    public ICloudExplorerNodeProvider CloudExplorerNodeProvider => this;

    public string ProviderNodeID => Project.ID + "/" + ServiceID;

    public ICloudExplorerNode ProviderNode => view.GetPrimaryItem();

    public bool IsChildNodesAvailableLocally => true;

    public void AddUI(ICloudExplorerNode parent, bool hidden = false)
    {
        var open = new MenuItemCommand { ID = 1000, Text = "Open", IsDefault = true };
        open.Executed += (sender, e) => ShowToolWindow();

        var node = new CloudTreeNode(Project, true);
        node.SetId(ProviderNodeID);
        node.SetName(Project.Name);
        node.SetImage(connectionUIService.CloudExplorerConnectionImage);
        node.SetIconReference(connectionUIService.CloudExplorerConnectionIconReference);
        node.SetProvider(this);
        node.SetInitiallyDisplayAsLeaf(true);
        node.SetMenuItems(new MenuItemGroup { Priority = 100, ItemCommands = new[] { open } });
        view.SetPrimaryItem(node);
        connectionData = GetConnectionData();

        toolWindows.ToolWindowCloseRequested += OnToolWindowCloseRequested;
        if (!hidden)
            cloudExplorer.AddNodeProvider(parent?.ID, this);
    }

    FtpConnectionData GetConnectionData()
    {
        var data = new FtpConnectionData();
        data.FillFields(Project);
        return data;
    }

    void ShowToolWindow()
    {
        var window = view.GetToolWindow();
        if (window == null)
        {
            var ui = fileManagementUIService.GetFileManagementUI();
            ui.SettingsPrefix = Project.ID.ToString();
            var ftp = (IFileSystemProvider)ftpFileSystemService.GetProvider(Project);
            ui.LeftPanel.FileSystemUI.FileSystemProvider = ftp;
            ui.LeftPanel.FileSystemUI.DefaultLocationID = ftp.RootNodeID;
            var local = (IFileSystemProvider)localFileSystemService.GetProvider();
            ui.RightPanel.FileSystemUI.FileSystemProvider = local;
            ui.RightPanel.FileSystemUI.DefaultLocationID = local.RootNodeID;

            window = new ToolWindow();
            window.SetId(ServiceID + "_" + Project.ID);
            window.SetProviderId(ProviderNodeID);
            window.SetServiceId(ServiceID);
            window.SetHeader(Project.Name);
            window.SetImage(connectionUIService.CloudExplorerConnectionImage);
            window.SetUI(ui.UI);
            view.SetToolWindow(window);
            view.SetTag(ui);
        }

        if (!view.GetIsEnabled())
        {
            toolWindows.AddToolWindow(window);
            view.SetIsEnabled(true);
        }
        toolWindows.MakeToolWindowVisible(window.ID);
    }

    void OnToolWindowCloseRequested(object sender, ToolWindowCloseRequestedEventArgs e)
    {
        if (view.GetToolWindow() != null && e.ToolWindowID == view.GetToolWindow().ID)
            CloseToolWindow();
    }

    void CloseToolWindow()
    {
        if (!view.GetIsEnabled())
            return;
        toolWindows.RemoveToolWindow(view.GetToolWindow().ID);
        view.SetIsEnabled(false);
    }

    /// <summary>Lets go of the tool window and its UI too, so that the next Open builds them from the connection's current data.</summary>
    public void RemoveUI()
    {
        CloseToolWindow();
        view.SetToolWindow(null);
        Dispose();
        cloudExplorer.RemoveNodeProvider(this);
        toolWindows.ToolWindowCloseRequested -= OnToolWindowCloseRequested;
    }

    /// <summary>A new name renames the node; changed connection data needs the UI built again.</summary>
    public void ApplyItemChanges(ISolutionItem item, out bool needToReloadUI)
    {
        Project = (IProject)item;
        var node = view.GetPrimaryItem();
        if (node.Name != Project.Name)
        {
            node.SetName(Project.Name);
            cloudExplorer.RefreshNode(node.ID);
        }
        needToReloadUI = !GetConnectionData().Equals(connectionData);
    }

    public string[] GetChildNodeIDs(string parentID)
    {
        if (parentID != ProviderNodeID)
            throw new ArgumentException("Unknown node: " + parentID, nameof(parentID));
        return new string[0];
    }

    public ICloudExplorerNode GetNodeByID(string id) => id == ProviderNodeID ? ProviderNode : null;

    public Task<string[]> GetChildNodeIDsAsync(string parentID) => Task.FromResult(GetChildNodeIDs(parentID));

    public Task<ICloudExplorerNode> GetNodeByIDAsync(string id) => Task.FromResult(GetNodeByID(id));

    public ICloudUIProvider[] GetChildProviders() => new ICloudUIProvider[0];

    public void Dispose()
    {
        (view.GetTag() as IDisposable)?.Dispose();
        view.SetTag(null);
    }
}
