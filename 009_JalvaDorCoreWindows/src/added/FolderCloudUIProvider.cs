// Added: the workspace folder in the Cloud Explorer, lost from the first commit (018's IFolderCloudExplorerUIService gives
// its picture), written from what WorkspaceExplorerController calls: the root folder's provider is added hidden at the
// start, and each folder gives the providers of its items (subfolders and connections), whose nodes hang under its node.
// Its factory is the built-in one, through which CloudUIProviderService serves the items that are not connections.
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Folder.UI;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

[ExportMetadata("IsBuiltIn", true)]
[Export(typeof(ICloudUIProviderFactory))]
internal sealed class FolderCloudUIProviderFactory : CloudUIProviderFactoryBase
{
	protected override bool CanCreateProvider(ISolutionItem item) => item is ISolutionFolder;

	protected override ICloudUIProvider CreateProvider(ISolutionItem item) => new FolderCloudUIProvider { Folder = (ISolutionFolder)item };
}

/// <summary>A workspace folder: its own node (the provider itself), with no child nodes but its items' providers.</summary>
internal sealed class FolderCloudUIProvider : ICloudUIProvider, ICloudExplorerNodeProvider, ICloudExplorerNode
{
	[Import]
	ICloudExplorerService cloudExplorer;

	[Import]
	IFolderCloudExplorerUIService folderUIService;

	[Import]
	ICloudUIProviderService cloudUIProviderService;

	public ISolutionFolder Folder { get; set; }

	public ISolutionItem Item => Folder;

	public ICloudExplorerNodeProvider CloudExplorerNodeProvider => this;

	public void AddUI(ICloudExplorerNode parent, bool hidden = false)
	{
		if (!hidden)
			cloudExplorer.AddNodeProvider(parent?.ID, this);
	}

	public void RemoveUI() => cloudExplorer.RemoveNodeProvider(this);

	/// <summary>The node shows the folder's current name; its items are added by their own providers.</summary>
	public void ApplyItemChanges(ISolutionItem item, out bool needToReloadUI)
	{
		Folder = (ISolutionFolder)item;
		needToReloadUI = false;
	}

	public string ProviderNodeID => ID;

	public ICloudExplorerNode ProviderNode => this;

	public bool IsChildNodesAvailableLocally => true;

	public string[] GetChildNodeIDs(string parentID) => new string[0];

	public ICloudExplorerNode GetNodeByID(string id) => id == ID ? this : null;

	public Task<string[]> GetChildNodeIDsAsync(string parentID) => Task.FromResult(GetChildNodeIDs(parentID));

	public Task<ICloudExplorerNode> GetNodeByIDAsync(string id) => Task.FromResult(GetNodeByID(id));

	public ICloudUIProvider[] GetChildProviders() => Folder.Items.Select(cloudUIProviderService.GetCloudUIProvider).ToArray();

	public string ID => Folder.ID.ToString();

	public CloudExplorerNodeType Type => CloudExplorerNodeType.Folder;

	public ISolutionItem SolutionItem => Folder;

	public ICloudExplorerNodeProvider Provider => this;

	public string Name => Folder.Name;

	public object Image => folderUIService.CloudExplorerFolderImage;

	public string IconReference => null;

	public MenuItemGroup MenuItems => null;

	public MenuItemGroup[] ContextMenuItemGroups => null;

	public bool InitiallyDisplayAsLeaf => true;
}
