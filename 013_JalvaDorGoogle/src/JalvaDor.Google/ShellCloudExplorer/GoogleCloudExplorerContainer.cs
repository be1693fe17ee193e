/*
 * Represents one cloud explorer tree node tied to a solution item, exposing read-only interface
 * properties with separate setter methods. The node type comes from the leaf flag given at
 * construction: a leaf reports Other and any other node reports Connection. The children list and
 * solution item are set only in the constructor, so Children is never null. Parent has a public
 * setter, and nothing here keeps Parent and Children in step.
 */
using System.Collections.Generic;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

internal sealed class CloudExplorerNode : ITreeCloudExplorerNode
{
    #region Constructors

    public CloudExplorerNode(ISolutionItem solutionItem, bool isLeaf = false)
    {
        SetChildren(new List<ITreeCloudExplorerNode>());
        SetSolutionItem(solutionItem);

        // The leaf flag has no setter, so Type never changes after construction.
        m_IsLeaf = isLeaf;
    }

    #endregion

    #region Fields

    bool m_IsLeaf;
    /// <summary>
    /// Independent of the leaf flag, so a Connection node can still start displayed as a leaf.
    /// </summary>
    bool m_InitiallyDisplayAsLeaf;
    string m_Id;
    string m_Name;
    object m_Image;
    string m_IconReference;
    ICloudExplorerNodeProvider m_Provider;
    List<ITreeCloudExplorerNode> m_Children;
    ITreeCloudExplorerNode m_Parent;
    MenuItemGroup[] m_ContextMenuItemGroups;
    ISolutionItem m_SolutionItem;
    MenuItemGroup m_MenuItems;

    #endregion

    #region Properties

    #region InitiallyDisplayAsLeaf

    public bool InitiallyDisplayAsLeaf
    {
        get { return m_InitiallyDisplayAsLeaf; }
    }

    public void SetInitiallyDisplayAsLeaf(bool value)
    {
        m_InitiallyDisplayAsLeaf = value;
    }

    #endregion

    #region ID

    public string ID
    {
        get { return m_Id; }
    }

    public void SetId(string value)
    {
        m_Id = value;
    }

    #endregion

    #region Name

    public string Name
    {
        get { return m_Name; }
    }

    public void SetName(string value)
    {
        m_Name = value;
    }

    #endregion

    #region Image

    public object Image
    {
        get { return m_Image; }
    }

    public void SetImage(object value)
    {
        m_Image = value;
    }

    #endregion

    #region IconReference

    public string IconReference
    {
        get { return m_IconReference; }
    }

    public void SetIconReference(string value)
    {
        m_IconReference = value;
    }

    #endregion

    #region Type

    public CloudExplorerNodeType Type
    {
        // For example, new CloudExplorerNode(item, true) reports Other, while the default false
        // reports Connection.
        get { return m_IsLeaf ? CloudExplorerNodeType.Other : CloudExplorerNodeType.Connection; }
    }

    #endregion

    #region Provider

    public ICloudExplorerNodeProvider Provider
    {
        get { return m_Provider; }
    }

    public void SetProvider(ICloudExplorerNodeProvider value)
    {
        m_Provider = value;
    }

    #endregion

    #region Children

    public List<ITreeCloudExplorerNode> Children
    {
        // Returns the same list instance every time, so children are added and removed on it
        // directly.
        get { return m_Children; }
    }

    void SetChildren(List<ITreeCloudExplorerNode> value)
    {
        m_Children = value;
    }

    #endregion

    #region Parent

    public ITreeCloudExplorerNode Parent
    {
        get { return m_Parent; }
        // Any code holding the node can set this, unlike most properties here, which have separate
        // setter methods.
        set { m_Parent = value; }
    }

    #endregion

    #region ContextMenuItemGroups

    public MenuItemGroup[] ContextMenuItemGroups
    {
        get { return m_ContextMenuItemGroups; }
    }

    public void SetContextMenuItemGroups(MenuItemGroup[] value)
    {
        m_ContextMenuItemGroups = value;
    }

    #endregion

    #region SolutionItem

    public ISolutionItem SolutionItem
    {
        get { return m_SolutionItem; }
    }

    void SetSolutionItem(ISolutionItem value)
    {
        m_SolutionItem = value;
    }

    #endregion

    #region MenuItems

    /// <summary>
    /// Separate from ContextMenuItemGroups: setting one does not affect the other, and SetMenuItems
    /// is visible only inside this assembly.
    /// </summary>
    public MenuItemGroup MenuItems
    {
        get { return m_MenuItems; }
    }

    internal void SetMenuItems(MenuItemGroup value)
    {
        m_MenuItems = value;
    }

    #endregion

    #endregion
}
