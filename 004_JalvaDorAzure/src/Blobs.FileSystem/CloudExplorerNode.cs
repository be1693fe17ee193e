/*
 * Holds the data for one node in a cloud explorer tree. Each value is read through a property and
 * filled in afterwards through a matching setter method, so whoever builds the tree configures the
 * node step by step after construction. The constructor fixes the solution item and the leaf flag
 * and starts an empty child list; the leaf flag alone decides the node's Type.
 */
using System;
using System.Collections.Generic;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;

sealed class CloudExplorerNode : ITreeCloudExplorerNode {
  /// <summary>
  /// Set only by the constructor; it drives Type and is separate from initiallyLeaf.
  /// </summary>
  private bool isLeaf;

  /// <summary>
  /// Only reported through InitiallyDisplayAsLeaf and has no effect on Type or Children.
  /// </summary>
  private bool initiallyLeaf;

  private string id;

  private string name;

  private object image;

  private string icon;

  private ICloudExplorerNodeProvider provider;

  private List<ITreeCloudExplorerNode> children;

  private ITreeCloudExplorerNode parent;

  private MenuItemGroup[] itemGroups;

  private ISolutionItem solutionItem;

  private MenuItemGroup contextMenuItems;

  public CloudExplorerNode(
    ISolutionItem solutionItem,
    bool isLeaf = false
  ) {
    // Children is never null after construction, and since its setter is private, callers add
    // child nodes to the returned list directly.
    this.SetChildren(new List<ITreeCloudExplorerNode>());
    this.SetSolutionItem(solutionItem);
    this.isLeaf = isLeaf;
  }

  public bool InitiallyDisplayAsLeaf {
    get {
      return this.initiallyLeaf;
    }
  }

  public void SetInitiallyDisplayAsLeaf(bool value) {
    this.initiallyLeaf = value;
  }

  public string ID {
    get {
      return this.id;
    }
  }

  public void SetId(string value) {
    this.id = value;
  }

  public string Name {
    get {
      return this.name;
    }
  }

  public void SetName(string value) {
    this.name = value;
  }

  public object Image {
    get {
      return this.image;
    }
  }

  public void SetImage(object value) {
    this.image = value;
  }

  public string IconReference {
    get {
      return this.icon;
    }
  }

  public void SetIconReference(string value) {
    this.icon = value;
  }

  public CloudExplorerNodeType Type {
    get {
      // For example, new CloudExplorerNode(item) leaves isLeaf false and reports Connection, while
      // passing true reports Other.
      return this.isLeaf ? CloudExplorerNodeType.Other : CloudExplorerNodeType.Connection;
    }
  }

  public ICloudExplorerNodeProvider Provider {
    get {
      return this.provider;
    }
  }

  public void SetProvider(ICloudExplorerNodeProvider value) {
    this.provider = value;
  }

  public List<ITreeCloudExplorerNode> Children {
    get {
      return this.children;
    }
  }

  private void SetChildren(List<ITreeCloudExplorerNode> value) {
    this.children = value;
  }

  public ITreeCloudExplorerNode Parent {
    get {
      return this.parent;
    }
    // Only stores the reference; it does not add this node to the parent's Children list, so both
    // sides must be set by the caller.
    set {
      this.parent = value;
    }
  }

  public MenuItemGroup[] ContextMenuItemGroups {
    get {
      return this.itemGroups;
    }
  }

  public void SetContextMenuItemGroups(MenuItemGroup[] value) {
    this.itemGroups = value;
  }

  public ISolutionItem SolutionItem {
    get {
      return this.solutionItem;
    }
  }

  private void SetSolutionItem(ISolutionItem value) {
    this.solutionItem = value;
  }

  /// <summary>
  /// Kept in its own field, apart from ContextMenuItemGroups, and assignable only from inside the
  /// assembly.
  /// </summary>
  public MenuItemGroup MenuItems {
    get {
      return this.contextMenuItems;
    }
  }

  internal void SetMenuItems(MenuItemGroup value) {
    this.contextMenuItems = value;
  }
}
