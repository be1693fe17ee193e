/*
 * Holds the display data for one entry in a cloud explorer tree, wrapping a solution item. The
 * interfaces only read the properties, and the node is filled in afterwards through the Set
 * methods. Children starts as an empty list, and Parent can be reassigned freely, so callers build
 * the tree by linking nodes themselves. The directory flag is fixed at construction and decides
 * the reported node type.
 */
using System.Collections.Generic;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

internal sealed class CloudTreeNode : ITreeCloudExplorerNode, ICloudExplorerNode
{
    private bool _isDirectory;
    private bool _isLeafNode;
    private string _ID;
    private string _name;
    private object _image;
    private string _iconReference;
    private ICloudExplorerNodeProvider _provider;
    private List<ITreeCloudExplorerNode> _children;
    private ITreeCloudExplorerNode _parent;
    private MenuItemGroup[] _contextMenuItemGroups;
    private ISolutionItem _item;
    private MenuItemGroup _menuItems;

    /// <summary>
    /// Children is set to an empty list here, so it is never null after construction; isDirectory
    /// defaults to false, so the node reports Other unless told otherwise.
    /// </summary>
    public CloudTreeNode(ISolutionItem item, bool isDirectory = false) : base()
    {
        SetChildren(new List<ITreeCloudExplorerNode>());
        SetSolutionItem(item);
        _isDirectory = isDirectory;
    }

    /// <summary>
    /// This stays false until SetInitiallyDisplayAsLeaf is called, and it is kept apart from both
    /// the directory flag and the number of children.
    /// </summary>
    public bool InitiallyDisplayAsLeaf
    {
        get { return _isLeafNode; }
    }

    public void SetInitiallyDisplayAsLeaf(bool isLeafNode)
    {
        _isLeafNode = isLeafNode;
    }

    public string ID
    {
        get { return _ID; }
    }

    public void SetId(string ID)
    {
        _ID = ID;
    }

    public string Name
    {
        get { return _name; }
    }

    public void SetName(string name)
    {
        _name = name;
    }

    public object Image
    {
        get { return _image; }
    }

    public void SetImage(object image)
    {
        _image = image;
    }

    public string IconReference
    {
        get { return _iconReference; }
    }

    public void SetIconReference(string iconReference)
    {
        _iconReference = iconReference;
    }

    /// <summary>
    /// For example, a node built with isDirectory true reports Connection, and every other node
    /// reports Other; nothing changes this after construction.
    /// </summary>
    public CloudExplorerNodeType Type
    {
        get { return _isDirectory ? CloudExplorerNodeType.Connection : CloudExplorerNodeType.Other; }
    }

    public ICloudExplorerNodeProvider Provider
    {
        get { return _provider; }
    }

    public void SetProvider(ICloudExplorerNodeProvider provider)
    {
        _provider = provider;
    }

    /// <summary>
    /// The live list is returned, so callers add children by changing it directly; adding a node
    /// does not set that node's Parent.
    /// </summary>
    public List<ITreeCloudExplorerNode> Children
    {
        get { return _children; }
    }

    private void SetChildren(List<ITreeCloudExplorerNode> children)
    {
        _children = children;
    }

    public ITreeCloudExplorerNode Parent
    {
        get { return _parent; }
        set { _parent = value; }
    }

    /// <summary>
    /// This array and MenuItems are stored in separate fields and set independently, so setting one
    /// leaves the other unchanged.
    /// </summary>
    public MenuItemGroup[] ContextMenuItemGroups
    {
        get { return _contextMenuItemGroups; }
    }

    public void SetContextMenuItemGroups(MenuItemGroup[] contextMenuItemGroups)
    {
        _contextMenuItemGroups = contextMenuItemGroups;
    }

    public ISolutionItem SolutionItem
    {
        get { return _item; }
    }

    private void SetSolutionItem(ISolutionItem item)
    {
        _item = item;
    }

    public MenuItemGroup MenuItems
    {
        get { return _menuItems; }
    }

    internal void SetMenuItems(MenuItemGroup menuItems)
    {
        _menuItems = menuItems;
    }
}
