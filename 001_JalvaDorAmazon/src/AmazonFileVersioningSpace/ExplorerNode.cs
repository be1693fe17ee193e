/*
 * Holds the display data of one cloud explorer tree node built around a solution item. The
 * constructor fixes the solution item, the file flag and an empty child list, and the caller fills
 * in the rest through the Set methods. The node's type is worked out from the file flag, and the
 * tree is linked through the shared Children list and the Parent property.
 */
using System.Collections.Generic;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

/// <summary>
/// Implements a tree cloud explorer node.
/// </summary>
sealed internal class
ExplorerNode:
ITreeCloudExplorerNode,ICloudExplorerNode {

	#region Construction

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="solutionItem">Solution item.</param>
	/// <param name="isFile">Value that indicates whether the node is a file node.</param>
	public
	ExplorerNode(ISolutionItem solutionItem,bool isFile=false) {
		// Children starts as an empty list, so it is never null; because SetChildren is private,
		// callers grow the tree by adding to this list.
		this.SetChildren(new List<ITreeCloudExplorerNode>());
		this.SetSolutionItem(solutionItem);

		// The flag cannot change after construction, so a node's Type stays the same for its whole
		// life.
		this.isFile = isFile;
	}
	#endregion

	#region ITreeCloudExplorerNode Members
	public bool
	InitiallyDisplayAsLeaf {
		get {
			return this.initiallyDisplayAsLeaf;
		}
	}
	public void
	SetInitiallyDisplayAsLeaf(bool value) {
		this.initiallyDisplayAsLeaf = value;
	}

	public string
	ID {
		get {
			return this.id;
		}
	}
	public void
	SetID(string value) {
		this.id = value;
	}

	public string
	Name {
		get {
			return this.name;
		}
	}
	public void
	SetName(string value) {
		this.name = value;
	}

	public object
	Image {
		get {
			return this.image;
		}
	}
	public void
	SetImage(object value) {
		this.image = value;
	}

	public string
	IconReference {
		get {
			return this.iconReference;
		}
	}
	public void
	SetIconReference(string value) {
		this.iconReference = value;
	}

	public CloudExplorerNodeType
	Type {
		get {
			// For example, new ExplorerNode(item) gives Connection because isFile defaults to
			// false, while passing true gives Other.
			return this.isFile?
				CloudExplorerNodeType.Other: CloudExplorerNodeType.Connection;
		}
	}

	public ICloudExplorerNodeProvider
	Provider {
		get {
			return this.provider;
		}
	}
	public void
	SetProvider(ICloudExplorerNodeProvider value) {
		this.provider = value;
	}

	public List<ITreeCloudExplorerNode>
	Children {
		get {
			return this.children;
		}
	}
	void
	SetChildren(List<ITreeCloudExplorerNode> value) {
		this.children = value;
	}

	public ITreeCloudExplorerNode
	Parent {
		get {
			return this.parent;
		}
		// Nothing here ties Parent to the parent's Children list, so whoever links nodes must set
		// both sides.
		set {
			this.parent = value;
		}
	}

	public MenuItemGroup[]
	ContextMenuItemGroups {
		get {
			return this.contextMenuItemGroups;
		}
	}
	public void
	SetContextMenuItemGroups(MenuItemGroup[] value) {
		this.contextMenuItemGroups = value;
	}

	public ISolutionItem
	SolutionItem {
		get {
			return this.solutionItem;
		}
	}
	void
	SetSolutionItem(ISolutionItem value) {
		this.solutionItem = value;
	}

	public MenuItemGroup
	MenuItems {
		get {
			return this.menuItems;
		}
	}

	/// <summary>
	/// This setter is internal, so only code in the same assembly can set MenuItems.
	/// </summary>
	internal void
	SetMenuItems(MenuItemGroup value) {
		this.menuItems = value;
	}
	#endregion

	#region Fields
	ISolutionItem solutionItem;
	MenuItemGroup menuItems;
	bool isFile;
	bool initiallyDisplayAsLeaf;
	string id;
	string name;
	object image;
	string iconReference;
	ICloudExplorerNodeProvider provider;
	List<ITreeCloudExplorerNode> children;
	ITreeCloudExplorerNode parent;
	MenuItemGroup[] contextMenuItemGroups;
	#endregion
}
