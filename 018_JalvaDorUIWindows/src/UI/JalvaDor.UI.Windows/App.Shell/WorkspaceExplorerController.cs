/*
 * Keeps the cloud explorer tree in step with the workspace's solution model, and turns tree
 * gestures and menu commands into edits of that model. Initialize hooks the explorer's drag, drop
 * and context-menu events and the solution-change events, then builds the tree by walking UI
 * providers recursively from the root folder. Dialog edits (rename, new folder, add, edit or
 * remove a connection) change the model, persist it through Save, and only patch the tree after a
 * successful save. A drag move patches the tree before saving. The cloudUIProviders list records
 * which items have a provider in the tree, and the add, select, refresh and remove paths all
 * search it by item ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Protection;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.Sync.UI;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.UI.Windows.Cloud.CloudExplorer;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using Dialogs;

#pragma warning disable RCS1036, IDE0034

namespace App.Shell
{
  [Export(typeof(IWorkspaceUIService))]
  [Export(typeof(IMainMenuItemsProvider))]
  internal sealed partial class WorkspaceExplorerController : IWorkspaceUIService, IMainMenuItemsProvider
  {
    /// <summary>
    /// Supplies the Solution model that every edit changes, plus the change events that trigger a
    /// full rebuild.
    /// </summary>
    [Import]
    private IWorkspaceManagementService workspaceService;
    
    [Import]
    private ICloudUIProviderService cloudUIProviderService;
    
    [Import]
    private CloudExplorerControl cloudExplorer;

    [Import]
    private IMessageBoxService messageBoxService;

    /// <summary>
    /// Lazy imports are not resolved until Value is first read, so these services are only looked
    /// up when a save, dialog, drop or refresh actually needs them.
    /// </summary>
    [Import]
    private Lazy<IShellService> shellService;
    
    [Import]
    private Lazy<IPasswordService> passwordService;
    
    [Import]
    private Lazy<ICloudConnectionImportService> connectionImportService;
    
    /// <summary>
    /// Held around every modal dialog edit. C# lock is reentrant on the same thread, so
    /// CreateProject can take it again when AddNewProject already holds it.
    /// </summary>
    readonly object syncRoot = new object();

    /// <summary>
    /// Every provider added by AddProviderUI (the root, each descendant and each later addition)
    /// and not yet removed by RemoveItemUI. Entries are matched by item ID: RemoveItemUI acts on
    /// every match, and SelectItem takes the first one.
    /// </summary>
    List<ICloudUIProvider> cloudUIProviders = new List<ICloudUIProvider>();

    /// <summary>
    /// Context-menu groups built on first use and reused for every later menu. Handlers take their
    /// node from the command's DataContext rather than from captured state, so one cached command
    /// object serves any node.
    /// </summary>
    private MenuItemGroup projectPropertiesGroup, projectItemGroup, folderAddGroup, folderItemGroup, rootGroup;

    [Import]
    private IComponentCompositionService compositionService;
    
    [Import]
    private ICloudSupportService cloudSupportService;

    [Import]
    private Lazy<IEditOrCreateCloudConnectionUIService> editOrCreateConnectionUIService;

    [Import]
    private Lazy<IOperationService> operationService;
    
    [Import]
    private Lazy<IWorkspaceSyncUIService> workspaceSyncUIService;
    
    [Import]
    private Lazy<ISynchronizedStorageService> synchronizedStorageService;
    
    public WorkspaceExplorerController()
    {
    }

    #region Other

    /// <summary>
    /// Needs the imports filled first because it dereferences cloudExplorer and workspaceService.
    /// The initial build passes true, so no ItemsRefreshed event is raised for it.
    /// </summary>
    public void Initialize()
    {
      cloudExplorer.ProvideNodeContextMenu += OnProvideNodeContextMenu;
      cloudExplorer.AddNodeDragStartHandler(OnNodeDragStart);
      cloudExplorer.AddNodeDragOverHandler(OnNodeDragOver);
      cloudExplorer.AddNodeDragDropHandler(OnNodeDragDrop);
      cloudExplorer.AddDragOverHandler(OnDragOver);
      cloudExplorer.AddDropHandler(OnDrop);
      workspaceService.SolutionChanging += OnSolutionChanging;
      workspaceService.SolutionChanged += OnSolutionChanged;
      RefreshItems(true);
    }

    void OnSolutionChanging(object sender, EventArgs e)
    {
      lock (syncRoot)
      {
      }
    }

    /// <summary>
    /// Hands the rebuild to the shell's Invoke rather than running it inside the event;
    /// RefreshItems(false) then raises ItemsRefreshed.
    /// </summary>
    void OnSolutionChanged(object sender, EventArgs e)
    {
      shellService.Value.Invoke(RefreshAfterSolutionChange);
    }

    /// <summary>
    /// Connection nodes carry projects (EditConnection casts their item to IProject). Only these
    /// two node types can be dragged, act as drop containers or compare equal in IsSameItem.
    /// </summary>
    private bool IsProjectOrFolder(ICloudExplorerNode node)
    {
      return node.Type == CloudExplorerNodeType.Connection || node.Type == CloudExplorerNodeType.Folder;
    }

    /// <summary>
    /// Only connections and folders get a Move effect; any other node leaves the event unhandled,
    /// so the explorer applies its own default.
    /// </summary>
    private void OnNodeDragStart(object sender, CloudExplorerNodeDragStartEventArgs e) 
    {
      ICloudExplorerNode node = cloudExplorer.TryGetLoadedNodeByID(e.NodeID);
      if (!IsProjectOrFolder(node))
      {
        return;
      }

      e.DragEffect = CloudExplorerNodeDragEffect.Move;
      e.Handled = true;
    }

    /// <summary>
    /// Climbs Parent links from the node under the cursor until it reaches a connection or folder,
    /// so hovering over a child node inside a connection targets that connection. Returns null when
    /// it meets a node that is not an ITreeCloudExplorerNode before finding a container.
    /// </summary>
    private ICloudExplorerNode FindContainerNode(ICloudExplorerNode node)
    {
      if (node == null)
      {
        return null;
      }
      
      while (!IsProjectOrFolder(node))
      {
        var treeNode = node as ITreeCloudExplorerNode;
        if (treeNode == null)
          return null;
        node = treeNode.Parent;
      }

      return node;
    }

    /// <summary>
    /// Computes drag feedback only; the model is not touched until OnNodeDragDrop.
    /// </summary>
    private void OnNodeDragOver(object sender, CloudExplorerNodeDragOverEventArgs e)
    {
      ICloudExplorerNode draggedNode = cloudExplorer.TryGetLoadedNodeByID(e.DraggedNodeID);
      if (!IsProjectOrFolder(draggedNode))
      {
        return;
      }

      ICloudExplorerNode targetNode = null;
      if (e.UnderlyingNodeID != null)
      {
        targetNode = FindContainerNode(cloudExplorer.TryGetLoadedNodeByID(e.UnderlyingNodeID));
      }

      if (targetNode == null)
      {
        return;
      }
      // Stops a folder from being dropped onto itself or anywhere in its own subtree, which would
      // make it its own ancestor. Returning without Handled gives no Move effect.
      if (IsSameOrAncestor(draggedNode.SolutionItem, targetNode.SolutionItem))
      {
        return;
      }

      // Same-item was excluded just above, so this flags the case where the target is the dragged
      // item's direct parent.
      e.IsUseless = IsSameOrParent(draggedNode.SolutionItem, targetNode.SolutionItem);
      // Markers are judged with isInMiddle false, i.e. as a plain before/after drop next to the
      // target, using the same rule OnNodeDragDrop applies.
      bool canDisplayInsertMarkerBefore = ChangesPosition(draggedNode, targetNode,
        DragDropMouseRelativePosition.Top, false);
      bool canDisplayInsertMarkerAfter = ChangesPosition(draggedNode, targetNode,
        DragDropMouseRelativePosition.Bottom, false);

      if (IsSameItem(targetNode, draggedNode))
      {
        e.CanDisplayInsertMarkerBefore = e.CanDisplayInsertMarkerAfter = false;
      }
      else
      {
        e.DragEffect = CloudExplorerNodeDragEffect.Move;
        e.CanDisplayInsertMarkerAfter = canDisplayInsertMarkerAfter;
        e.CanDisplayInsertMarkerBefore = canDisplayInsertMarkerBefore;
        // The marker goes on the resolved container node, not on whatever child node the mouse is
        // over.
        e.InsertMarkerNodeID = targetNode.ID;
      }

      e.Handled = true;
    }

    /// <summary>
    /// Two nodes match only if they have the same type, that type is connection or folder, and
    /// their solution items share an ID; nodes of other types never match.
    /// </summary>
    private bool IsSameItem(ICloudExplorerNode node, ICloudExplorerNode other)
    {
      if (other.Type != node.Type)
      {
        return false;
      }

      if (other.Type == CloudExplorerNodeType.Connection || other.Type == CloudExplorerNodeType.Folder)
      {
        if (other.SolutionItem.ID.Equals(node.SolutionItem.ID))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Reports whether dropping node at position relative to target would move it. Items with
    /// different parents always move. With a shared parent, a Top drop is a no-op only when target
    /// sits right after node, and a Bottom drop only when it sits right before. Example in [A,B,C]:
    /// A to the top of B gives 1 == 0+1, so false; C to the bottom of B gives 1 == 2-1, so false; A
    /// to the bottom of C gives 2 != -1, so true.
    /// </summary>
    private bool ChangesPosition(ICloudExplorerNode node, ICloudExplorerNode target, DragDropMouseRelativePosition position,
      bool isInMiddle)
    {
      if (node.SolutionItem.Parent != target.SolutionItem.Parent)
      {
        return true;
      }

      // A shared parent must be a folder for the index comparison; anything else throws
      // InvalidOperationException.
      var folder = node.SolutionItem.Parent as ISolutionFolder;
      if (folder == null)
        throw new InvalidOperationException();
      int nodeIndex = folder.Items.IndexOf(node.SolutionItem);
      int targetIndex = folder.Items.IndexOf(target.SolutionItem);

      // A drop into the middle of a folder appends to it, so it counts as a change once the
      // indices are known.
      if (isInMiddle)
      {
        return true;
      }

      // MiddleTop is treated like Top, and every other position (Bottom, MiddleBottom) like
      // Bottom.
      if (position == DragDropMouseRelativePosition.Top || position == DragDropMouseRelativePosition.MiddleTop)
      {
        return targetIndex != nodeIndex + 1;
      }
      else
      {
        return targetIndex != nodeIndex - 1;
      }
    }

    /// <summary>
    /// Walks descendant's Parent chain by reference. Returns true when item is descendant itself or
    /// any of its ancestors, and false once the chain reaches a null Parent.
    /// </summary>
    private bool IsSameOrAncestor(ISolutionItem item, ISolutionItem descendant)
    {
      if (item == descendant)
      {
        return true;
      }

      while (descendant.Parent != null)
      {
        if (item == descendant.Parent)
        {
          return true;
        }
        descendant = descendant.Parent;
      }

      return false;
    }

    /// <summary>
    /// Looks for another item (compared by reference) in folder with the same name. The comparison
    /// is string ==, so it is ordinal and case-sensitive. The item itself is skipped, so a move
    /// within its own folder never clashes with itself.
    /// </summary>
    private bool HasNameConflict(ISolutionItem item, ISolutionFolder folder)
    {
      foreach (var i in folder.Items)
      {
        if (item != i)
        {
          if (i.Name == item.Name)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Checks one level only: item equals other or is a direct child of it, unlike
    /// IsSameOrAncestor, which walks the whole chain.
    /// </summary>
    private bool IsSameOrParent(ISolutionItem item, ISolutionItem other)
    {
      if (item == other)
      {
        return true;
      }

      if (item.Parent == other)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Carries out the move in this order: validate, detach from the source folder and the tree,
    /// compute the insert index, insert into the target folder and the tree, save, select, then
    /// raise ItemPositionChanged.
    /// </summary>
    private void OnNodeDragDrop(object sender, CloudExplorerNodeDragDropEventArgs e)
    {
      ICloudExplorerNode draggedNode = cloudExplorer.TryGetLoadedNodeByID(e.DraggedNodeID);

      ICloudExplorerNode targetNode = null;
      if (e.UnderlyingNodeID != null)
      {
        targetNode = FindContainerNode(cloudExplorer.TryGetLoadedNodeByID(e.UnderlyingNodeID));
      }

      if (targetNode == null)
      {
        return;
      }

      // Dropping a node onto itself does nothing.
      if (IsSameItem(draggedNode, targetNode))
      {
        return;
      }

      // Only a folder target can take a middle drop, which puts the item inside it. A middle
      // position over a connection falls through to the before/after handling below.
      bool isInMiddle = targetNode.Type == CloudExplorerNodeType.Folder &&
                        (e.MouseRelativePosition == DragDropMouseRelativePosition.MiddleBottom
                         || e.MouseRelativePosition ==
                         DragDropMouseRelativePosition.MiddleTop);
      if (!ChangesPosition(draggedNode, targetNode, e.MouseRelativePosition, isInMiddle))
      {
        return;
      }

      int index;
      ISolutionFolder sourceFolder = draggedNode.SolutionItem.Parent as ISolutionFolder, targetFolder;
      // A middle drop uses the target folder itself; otherwise the target's parent folder is used,
      // so the dragged item becomes the target's sibling.
      targetFolder = isInMiddle ? targetNode.SolutionItem as ISolutionFolder :
        targetNode.SolutionItem.Parent as ISolutionFolder;

      // Repeats the drag-over guard, so a folder cannot be moved into its own subtree even if the
      // drop arrives without a matching drag-over.
      if (IsSameOrAncestor(draggedNode.SolutionItem, targetFolder))
      {
        return;
      }

      if (sourceFolder == null || targetFolder == null)
        throw new InvalidOperationException();

      // A duplicate name in the destination cancels the move with an error box, before anything is
      // detached.
      if (HasNameConflict(draggedNode.SolutionItem, targetFolder))
      {
        string message = String.Format(ResourceStrings.GetString(1711098744), draggedNode.SolutionItem.Name);
        messageBoxService.Show(message, ResourceStrings.GetString(1711097952), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
        return;
      }

      // The item is removed before the index is measured, so the index refers to the list without
      // it. Example with [A,B,C]: dropping A on the bottom of C leaves [B,C], IndexOf(C) is 1,
      // Bottom adds 1, and inserting at 2 gives [B,C,A].
      sourceFolder.Items.Remove(draggedNode.SolutionItem);
      // The tree side is removed through node providers (true) and re-added the same way in
      // AddItemUI below.
      RemoveItemUI(draggedNode.SolutionItem, true);

      // A middle drop appends at Count; a before/after drop starts at the target's current index,
      // which a Bottom drop then raises by one.
      index = isInMiddle ? targetFolder.Items.Count :
        targetFolder.Items.IndexOf(targetNode.SolutionItem);

      if (!isInMiddle)
      {
        if (e.MouseRelativePosition == DragDropMouseRelativePosition.Bottom
          || e.MouseRelativePosition == DragDropMouseRelativePosition.MiddleBottom)
        {
          index++;
        }
      }

      // Parent is updated before the insert and before AddItemUI, so the item's parent chain
      // already points at its new folder when the tree and the save see it.
      draggedNode.SolutionItem.Parent = targetFolder;
      targetFolder.Items.Insert(index, draggedNode.SolutionItem);
      AddItemUI(draggedNode.SolutionItem, targetFolder, true);

      // The save result is not checked here; the model and the tree have already changed by this
      // point.
      Save();
      SelectItem(draggedNode.SolutionItem.ID, false);

      ItemPositionChanged?.Invoke(this, new WorkspaceItemChangeEventArgs(draggedNode.SolutionItem.ID));
    }

    /// <summary>
    /// Handles data dragged in from outside the tree. It shows a Copy effect when any
    /// connection-import provider's check, run against these drag args, passes.
    /// </summary>
    void OnDragOver(object sender, DragEventArgs e)
    {
      FileDragContext context = new FileDragContext();
      context.dragArgs = e;
      if (connectionImportService.Value.Providers.Any(context.CanImport))
      {
        context.dragArgs.Effects = DragDropEffects.Copy;
        context.dragArgs.Handled = true;
      }
    }

    /// <summary>
    /// The first import provider that accepts the data imports it into the root folder. If the
    /// result is a project, CreateProject opens the connection UI with that project prefilled, and
    /// the project is only added if that UI is confirmed.
    /// </summary>
    void OnDrop(object sender, DragEventArgs e)
    {
      FileDropContext context = new FileDropContext();
      context.dropArgs = e;
      var importProvider = connectionImportService.Value.Providers.FirstOrDefault(context.CanImport);
      if (importProvider == null)
      {
        return;
      }

      context.dropArgs.Handled = true;

      CloudConnectionImportParameters parameters = new CloudConnectionImportParameters
      {
        DataObject = context.dropArgs.Data,
        Parent = workspaceService.Solution.RootFolder
      };

      // The event is already marked handled, so a refused import just ends the drop and leaves the
      // workspace unchanged.
      if (!importProvider.ImportFromDataObject(parameters))
      {
        return;
      }

      IProject project = parameters.Item as IProject;
      if (project != null)
      {
        Application.Current.MainWindow.Activate();
        CreateProject(null, parameters.CloudTypeID, project);
      }
    }
    
    /// <summary>
    /// Raised after a drag move, carrying the moved item's ID.
    /// </summary>
    public event EventHandler<WorkspaceItemChangeEventArgs> ItemPositionChanged;
    #endregion

    #region Main Menu

    /// <summary>
    /// Fills the menu according to node type. A connection gets its own MenuItems group (if any)
    /// first, then remove/rename, then edit. A folder gets add then remove/rename. An Other node
    /// gets only its own items. Any other type leaves ContextMenuItemGroups as it was.
    /// </summary>
    private void PopulateNodeContextMenu(ICloudExplorerNode node, CloudExplorerProvideNodeContextMenuEventArgs e)
    {
      if (node.Type == CloudExplorerNodeType.Connection)
      {
        // Both connection groups are built together, so checking one of them is enough to know
        // both exist.
        if (projectPropertiesGroup == null)
        {
          MenuItemCommand removeCommand = new MenuItemCommand
          {
            Text = ResourceStrings.GetString(1711097858),
            KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711084846) }
          };
          removeCommand.Executed += RemoveProject_Executed;
          MenuItemCommand renameCommand = new MenuItemCommand
          {
            Text = ResourceStrings.GetString(1711088113),
            KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711088001) }
          };
          renameCommand.Executed += RenameProject_Executed;
          MenuItemCommand editCommand = new MenuItemCommand
          {
            Text = ResourceStrings.GetString(1711097873),
            KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711088084), Modifiers = ResourceStrings.GetString(1711097903) }
          };
          editCommand.Executed += EditConnection_Executed;

          projectPropertiesGroup = new MenuItemGroup
          {
            Priority = 100,
            ItemCommands = new[] { editCommand }
          };
          projectItemGroup = new MenuItemGroup
          {
            Priority = 100,
            ItemCommands = new[] { removeCommand, renameCommand }
          };
        }

        if (node.MenuItems == null)
        {
          e.ContextMenuItemGroups = new[] { projectItemGroup, projectPropertiesGroup };
        }
        else
        {
          e.ContextMenuItemGroups = new[] { node.MenuItems, projectItemGroup, projectPropertiesGroup };
        }
      }
      else if (node.Type == CloudExplorerNodeType.Folder)
      {
        // The folder groups are built once and reused, like the connection ones.
        if (folderAddGroup == null || folderAddGroup == null)
        {
          MenuItemCommand newFolderCommand = new MenuItemCommand {Text = ResourceStrings.GetString(1711097913)};
          newFolderCommand.Executed += NewFolder_Executed;
          MenuItemCommand addProjectCommand = new MenuItemCommand
          {
            Text = ResourceStrings.GetString(1711098049),
            KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711087859), Modifiers = ResourceStrings.GetString(1711087875) }
          };
          addProjectCommand.Executed += AddProject_Executed;

          // These have the same texts and keys as the connection remove/rename commands but are
          // wired to the folder handlers.
          MenuItemCommand removeCommand = new MenuItemCommand
            {Text = ResourceStrings.GetString(1711097858), KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711084846) }};
          removeCommand.Executed += RemoveFolder_Executed;
          MenuItemCommand renameCommand = new MenuItemCommand
            {Text = ResourceStrings.GetString(1711088113), KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711088001) }};
          renameCommand.Executed += RenameFolder_Executed;

          this.folderAddGroup = new MenuItemGroup
          {
            Priority = 100,
            ItemCommands = new[] { addProjectCommand, newFolderCommand }
          };
          this.folderItemGroup = new MenuItemGroup
          {
            Priority = 100,
            ItemCommands = new[] { removeCommand, renameCommand }
          };
        }

        e.ContextMenuItemGroups = new[] {folderAddGroup, folderItemGroup};
      }
      else
      {
        if (node.Type == CloudExplorerNodeType.Other && node.MenuItems != null)
        {
          e.ContextMenuItemGroups = new[] {node.MenuItems};
        }
      }
    }

    private void RenameProject_Executed(object sender, MenuItemCommandExecutedEventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      RenameProject(node);
    }

    /// <summary>
    /// Reuses the folder dialog in RenameFolder mode, with the item's parent folder as context. An
    /// item whose parent is not a folder is left unchanged without any message.
    /// </summary>
    private void RenameProject(ICloudExplorerNode node)
    {
      ISolutionFolder parentFolder = node.SolutionItem.Parent as ISolutionFolder;
      if (parentFolder == null)
      {
        return;
      }

      RenameDialog2 dialog = new RenameDialog2();
      // The dialog is composed here so its own imports are filled before it is shown.
      compositionService.SatisfyImportsOnce(dialog);
      FolderDialogParameters parameters = new FolderDialogParameters {Type = FolderDialogMode.RenameFolder};
      parameters.SetOriginalName(node.Name);
      parameters.SetParentFolder(parentFolder);
      dialog.SetTarget(parameters);
      dialog.Owner = Application.Current.MainWindow;
      lock (syncRoot)
      {
        // The name is only written when the dialog is confirmed and the name actually changed. The
        // tree refresh and ItemNameChanged only follow a successful save.
        if (dialog.ShowDialog().Value && parameters.GetNewName() != parameters.GetOriginalName())
        {
          node.SolutionItem.Name = parameters.GetNewName();
          if (Save())
          {
            RefreshItemUI(node.SolutionItem);
            ItemNameChanged?.Invoke(this, new WorkspaceItemChangeEventArgs(node.SolutionItem.ID));
          }
        }
      }
    }

    /// <summary>
    /// The background (root) menu is built once with add-connection and new-folder commands. Its
    /// priority is 1, against 100 for the node groups.
    /// </summary>
    private void PopulateRootContextMenu(CloudExplorerProvideNodeContextMenuEventArgs e)
    {
      if (rootGroup == null)
      {
        MenuItemCommand addProjectCommand = new MenuItemCommand {Text = ResourceStrings.GetString(1711098049), KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711087859), Modifiers = ResourceStrings.GetString(1711087875) }};
        addProjectCommand.Executed += AddProject_Executed;
        MenuItemCommand newFolderCommand = new MenuItemCommand {Text = ResourceStrings.GetString(1711097913)};
        newFolderCommand.Executed += NewFolder_Executed;

        this.rootGroup = new MenuItemGroup
        {
          Priority = 1,
          ItemCommands = new[] { addProjectCommand, newFolderCommand }
        };
      }
      e.ContextMenuItemGroups = new[] { rootGroup };
    }

    private void OnProvideNodeContextMenu(object sender, CloudExplorerProvideNodeContextMenuEventArgs e)
    {
      if (e.Node == null) // root
      {
        PopulateRootContextMenu(e);
        return;
      }

      PopulateNodeContextMenu(e.Node, e);
    }

    /// <summary>
    /// A null DataContext reaches AddNewProject as a null parent, which CreateProject maps to the
    /// root folder.
    /// </summary>
    void AddProject_Executed(object sender, EventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      AddNewProject(node);
    }

    void RemoveProject_Executed(object sender, EventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      RemoveProject(node);
    }
    
    void EditConnection_Executed(object sender, EventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      EditConnection(node);
    }

    /// <summary>
    /// A null node makes ShowFolderUI create the folder in the root folder.
    /// </summary>
    private void NewFolder_Executed(object sender, MenuItemCommandExecutedEventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      ShowFolderUI(node, false);
    }

    private void RenameFolder_Executed(object sender, MenuItemCommandExecutedEventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      ShowFolderUI(node, true);
    }

    private void RemoveFolder_Executed(object sender, MenuItemCommandExecutedEventArgs e)
    {
      ICloudExplorerNode node = (ICloudExplorerNode) ((MenuItemCommand) sender).DataContext;
      RemoveFolder(node);
    }

    #endregion

    #region Workspace

    /// <summary>
    /// Rebuilds the tree from the model in four steps: index every solution item by ID, remove the
    /// UI of providers whose item no longer exists, remove the remaining tree from the root down,
    /// and re-add everything from the root provider. ToDictionary throws ArgumentException if two
    /// items share an ID.
    /// </summary>
    private void RefreshItems(bool suppressRefreshedEvent)
    {
      Dictionary<Guid /*id*/, ISolutionItem> dictionary = workspaceService.Solution.RootFolder.DescendantItemsAndSelf.ToDictionary(item => item.ID);
      
      cloudExplorer.BeginUpdate();
      
      // The loop iterates over a snapshot because RemoveItemUI removes entries from the live list.
      // The Contains check skips providers that were already removed as children of an earlier
      // one.
      foreach (ICloudUIProvider provider in cloudUIProviders.ToArray())
      {
        if (!dictionary.ContainsKey(provider.Item.ID))
        {
          if (cloudUIProviders.Contains(provider))
          {
            bool isFolder = provider.Item is ISolutionFolder;
            RemoveItemUI(provider.Item, isFolder);
          }
        }
      }

      // Removing the root through node providers recurses through child providers, dropping each
      // from the list before the rebuild re-adds them.
      if (cloudUIProviders.Count > 0)
      {
        RemoveItemUI(workspaceService.Solution.RootFolder, true);
      }

      ICloudUIProvider rootProvider = cloudUIProviderService.GetCloudUIProvider(workspaceService.Solution.RootFolder);
      // The root goes in with asNodeProvider false, so the provider adds its own UI with isRoot
      // true and no parent node.
      AddProviderUI(rootProvider, null, false);

      cloudExplorer.EndUpdate();

      // Only the initial build from Initialize suppresses the event; rebuilds after a solution
      // change raise it.
      if (!suppressRefreshedEvent)
      {
        ItemsRefreshed?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raised after a RefreshItems call that is not suppressed.
    /// </summary>
    public event EventHandler ItemsRefreshed;

    /// <summary>
    /// Finds the parent's provider as the first cloudUIProviders entry accepted by a lookup context
    /// built around parent. A null parent skips the lookup and adds the item with no parent
    /// provider.
    /// </summary>
    private void AddItemUI(ISolutionItem item, ISolutionItem parent, bool asNodeProvider)
    {
      ItemLookupContext context = new ItemLookupContext();
      context.targetItem = parent;
      ICloudUIProvider provider = cloudUIProviderService.GetCloudUIProvider(item);
      ICloudUIProvider parentProvider = null;
      if (context.targetItem != null)
      {
        parentProvider = cloudUIProviders.FirstOrDefault(context.IsTargetProvider);
      }
      AddProviderUI(provider, parentProvider, asNodeProvider);
    }

    /// <summary>
    /// Adds one provider and, recursively, all its child providers, then records the provider in
    /// cloudUIProviders.
    /// </summary>
    void AddProviderUI(ICloudUIProvider provider, ICloudUIProvider parentProvider, bool asNodeProvider)
    {
      ISolutionItem currentItem = workspaceService.Solution.TryGetItem(provider.Item.ID);
      // If the solution now holds a different instance with the same ID, that instance is passed
      // to the provider through ApplyItemChanges; the out result is not used.
      if (currentItem != null && provider.Item != currentItem) // Update tree references when in place
      {
        var result = false;
        provider.ApplyItemChanges(currentItem, out result);
      }

      var rootItemID = workspaceService.Solution.RootFolder.ID;
      ICloudExplorerNode parentNode = parentProvider != null ? parentProvider.CloudExplorerNodeProvider.ProviderNode : null;

      bool isRoot = provider.Item.ID == rootItemID;
      // Example: a connection directly under the root folder gets a null parentNode, so it appears
      // as a top-level node rather than under a root node.
      if (parentProvider != null && parentProvider.Item.ID == rootItemID) // if root, override parent thing
      {
        parentNode = null;
      }

      // With asNodeProvider the explorer hosts the node provider under the parent node's ID;
      // otherwise the provider builds its own UI under parentNode.
      if (asNodeProvider)
      {
        cloudExplorer.AddNodeProvider(parentNode != null ? parentNode.ID : null, provider.CloudExplorerNodeProvider);
      }
      else
      {
        provider.AddUI(parentNode, isRoot);
      }

      // Recursive to create child tree views
      foreach (ICloudUIProvider childProvider in provider.CloudExplorerNodeProvider.GetChildProviders())
      {
        AddProviderUI(childProvider, provider, false);
      }

      // Added after its children, so descendants appear in the list before their ancestor.
      cloudUIProviders.Add(provider);
    }

    /// <summary>
    /// Removes every provider whose item has this ID, then recursively removes their children's
    /// providers, and drops each from the list. Matches are collected first because the list cannot
    /// change while it is being enumerated.
    /// </summary>
    private void RemoveItemUI(ISolutionItem item, bool onlyNodeProviders)
    {
      List<ICloudUIProvider> childProvidersToRemove = new List<ICloudUIProvider>();
      foreach (ICloudUIProvider provider in cloudUIProviders)
      {
        if (provider.Item.ID.Equals(item.ID))
        {
          // onlyNodeProviders takes the node provider out through the explorer; otherwise the
          // provider removes its own UI.
          if (onlyNodeProviders)
          {
            cloudExplorer.RemoveNodeProvider(provider.CloudExplorerNodeProvider, true);
          }
          else
          {
            provider.RemoveUI();
          }
          childProvidersToRemove.Add(provider);
        }
      }
      
      foreach (ICloudUIProvider childProvider in childProvidersToRemove) { 
        foreach (ICloudUIProvider child in childProvider.CloudExplorerNodeProvider.GetChildProviders())
        {
          // The recursion works by child item, so it removes every provider registered for that
          // item's ID, not only this particular child provider.
          RemoveItemUI(child.Item, onlyNodeProviders);
        }
        
        cloudUIProviders.Remove((childProvider));
      }
    }
    #endregion
    #region new

    /// <summary>
    /// The save result is ignored.
    /// </summary>
    public void ShowSaveUI()
    {
      Save();
    }

    /// <summary>
    /// Runs the save worker under an indeterminate operation UI. The saved flag the worker leaves
    /// behind decides whether the sync-conflict path follows. That path asks the user for a
    /// resolution and runs a second, resolved pass whose result becomes the return value. Callers
    /// update the tree only when this returns true.
    /// </summary>
    private bool Save()
    {
      SaveWorkflowState state = new SaveWorkflowState();
      state.controller = this;
      state.saveParameters = new WorkspaceSaveParameters();
      state.saved = false;
      state.syncItemId = null;
      operationService.Value.ShowOperationUI(new OperationParameters<object>
      {
        Type = OperationType.Indeterminate,
        Worker = state.Save
      });

      // When the first pass leaves saved false, Save returns true right away and no conflict UI
      // appears.
      if (!state.saved)
      {
        return true;
      }

      // Takes the display name from the metadata of the first sync provider that the state's
      // predicate accepts. First throws InvalidOperationException if none is accepted.
      string providerName = synchronizedStorageService.Value.Providers.First(state.IsSyncProvider)
        .Metadata[ResourceStrings.GetString(1711093089)] as string;
      WorkspaceSyncConflictUIParameters conflict = new WorkspaceSyncConflictUIParameters
      {
        Type = WorkspaceSyncConflictType.Save,
        DialogOwner = shellService.Value.DialogOwner,
        ProviderName = providerName,
      };
      
      workspaceSyncUIService.Value.ShowSyncConflictUI(conflict);
      // A null resolution means the conflict dialog gave no choice. The save counts as failed, and
      // callers leave the tree unchanged.
      if (!conflict.Resolution.HasValue)
      {
        return false;
      }

      // saveAllowed is reset before the resolved pass, so the return value comes only from that
      // pass.
      state.saveAllowed = false;
      state.saveParameters.SyncConflictResolution = conflict.Resolution;
      operationService.Value.ShowOperationUI(new OperationParameters<bool>
      {
        Type = OperationType.Indeterminate,
        Worker = state.SaveResolved,
        StoppedCallback = state.OnResolvedSaveStopped
      });
      return state.saveAllowed;
    }

    #endregion
    
    #region unnew

    /// <summary>
    /// Shared by new-folder and rename. For a rename, the context folder is the node item's parent.
    /// For a new folder, it is the node's own folder, or the root when node is null. The cast
    /// assumes a folder node, which the folder menu provides.
    /// </summary>
    void ShowFolderUI(ICloudExplorerNode node, bool rename)
    {
      ISolutionFolder folder;
      FolderDialogParameters parameters;
      RenameDialog2 dialog = new RenameDialog2();
      compositionService.SatisfyImportsOnce(dialog);
      if (rename)
      {
        folder = node.SolutionItem.Parent as ISolutionFolder;
      }
      else
      {
        folder = node == null ? workspaceService.Solution.RootFolder : (ISolutionFolder) node.SolutionItem;
      }

      if (!rename)
      {
        FolderDialogParameters newFolderParameters = new FolderDialogParameters {Type = FolderDialogMode.NewFolder};
        newFolderParameters.SetParentFolder(folder);
        parameters = newFolderParameters;
      }
      else
      {
        FolderDialogParameters renameParameters = new FolderDialogParameters {Type = FolderDialogMode.RenameFolder};
        renameParameters.SetOriginalName(node.Name);
        renameParameters.SetParentFolder(folder);
        parameters = renameParameters;
      }

      dialog.SetTarget(parameters);
      dialog.Owner = Application.Current.MainWindow;
      lock (syncRoot)
      {
        if (dialog.ShowDialog().Value)
        {
          if (rename)
          {
            // A confirmed rename with an unchanged name does nothing, not even a save.
            if (parameters.GetNewName() != parameters.GetOriginalName())
            {
              node.SolutionItem.Name = parameters.GetNewName();
              if (Save())
              {
                RefreshItemUI(node.SolutionItem);
                ItemNameChanged?.Invoke(this, new WorkspaceItemChangeEventArgs(node.SolutionItem.ID));
              }
            }
          }
          else
          {
            // The folder is created against the parent, named from the dialog and then added to
            // the parent's Items. After a successful save it is added to the tree, selected and
            // brought to the front.
            var item = workspaceService.Solution.CreateFolder(folder);
            item.Name = parameters.GetNewName();
            folder.Items.Add(item);
            if (Save())
            {
              AddItemUI(item, folder, false);
              SelectItem(item.ID, true);
            }
          }
        }
      }
    }

    /// <summary>
    /// Raised when a rename or connection edit changes an item's name and the save succeeds.
    /// </summary>
    public event EventHandler<WorkspaceItemChangeEventArgs> ItemNameChanged;
    
    #endregion
    /// <summary>
    /// With a null parent node the new connection goes into the root folder.
    /// </summary>
    public void ShowAddNewProjectUI()
    {
      AddNewProject(null);
    }

    /// <summary>
    /// Lets the user choose a cloud type from the supported providers, then hands that type to
    /// CreateProject. The lock is taken again there on the same thread, which is reentrant.
    /// </summary>
    private void AddNewProject(ICloudExplorerNode parentNode)
    {
      CloudProviderPickerWindow picker = new CloudProviderPickerWindow();
      compositionService.SatisfyImportsOnce(picker);
      NewProjectOptions options = new NewProjectOptions();
      options.SetProviders(cloudSupportService.Providers);
      picker.Provider = options;
      picker.Owner = Application.Current.MainWindow;
      lock (syncRoot)
      {
        if (picker.ShowDialog().Value)
        {
          CreateProject(parentNode, options.GetSelectedCloudTypeID(), null);
        }
      }
    }

    /// <summary>
    /// A null parent node targets the root folder; otherwise the node's item is cast to a folder.
    /// The project may come prefilled from a file drop, or be left null for the connection UI to
    /// fill.
    /// </summary>
    private void CreateProject(ICloudExplorerNode parentNode, string cloudTypeID, IProject project)
    {
      ISolutionFolder folder = parentNode != null ? (ISolutionFolder)parentNode.SolutionItem : workspaceService.Solution.RootFolder; 
      lock (syncRoot)
      {
        IEditOrCreateCloudConnectionUIProvider uiProvider = editOrCreateConnectionUIService.Value.GetCreateCloudConnectionUIProvider(cloudTypeID);
        var parameters = new EditOrCreateCloudConnectionUIParameters();
        parameters.Parent = folder;
        parameters.Project = project;
        if (uiProvider.ShowEditOrCreateCloudConnectionUI(parameters))
        {
          // Uses parameters.Project as it stands after the dialog, not the project that was passed
          // in.
          folder.Items.Add(parameters.Project);
          if (Save())
          {
            AddItemUI(parameters.Project, folder, false);
            SelectItem(parameters.Project.ID, true);
          }
        }
      }
    }
    
    /// <summary>
    /// Selects the node of the first provider that has a node provider and whose item has this ID,
    /// and can bring the explorer to the front. When nothing matches, nothing happens.
    /// </summary>
    private void SelectItem(Guid id, bool bringToFront)
    {
      foreach (ICloudUIProvider provider in cloudUIProviders)
      {
        ICloudExplorerNodeProvider nodeProvider = provider.CloudExplorerNodeProvider;

        if (nodeProvider != null)
        {
          if (provider.Item.ID.Equals(id))
          {
            cloudExplorer.SelectNode(nodeProvider.ProviderNodeID);

            if (bringToFront)
            {
              cloudExplorer.BringUIToFront();
            }

            break;
          }
        }
      }

    }

    /// <summary>
    /// Collects the providers that the removal context matches for this item and refreshes each one
    /// inside a BeginUpdate/EndUpdate pair. When nothing matches, the update bracket is skipped.
    /// </summary>
    private void RefreshItemUI(ISolutionItem item)
    {
      ItemRemovalContext context = new ItemRemovalContext();
      context.removedItem = item;
      context.controller = this;
      context.providersToRemove = new List<ICloudUIProvider>();
      cloudUIProviders.FindAll(context.IsRemovedItemProvider).ForEach(context.CollectProvider);
      if (context.providersToRemove.Count > 0)
      {
        cloudExplorer.BeginUpdate();
        context.providersToRemove.ForEach(context.RefreshProvider);
        cloudExplorer.EndUpdate();
      }
    }

    /// <summary>
    /// The original name is captured before the dialog so that a rename made through the connection
    /// editor can be detected. The tree is refreshed after any successful save, but ItemNameChanged
    /// is raised only when the name differs.
    /// </summary>
    private void EditConnection(ICloudExplorerNode node)
    {
      IProject project = (IProject)node.SolutionItem;
      IEditOrCreateCloudConnectionUIProvider uiProvider = editOrCreateConnectionUIService.Value.GetEditCloudConnectionUIProvider(project);
      var parameters = new EditOrCreateCloudConnectionUIParameters();
      parameters.Project = project;
      string originalName = project.Name;
      lock (syncRoot)
      {
        if (uiProvider.ShowEditOrCreateCloudConnectionUI(parameters))
        {
          if (Save())
          {
            RefreshItemUI(project);
            if (project.Name != originalName)
            {
              ItemNameChanged?.Invoke(this, new WorkspaceItemChangeEventArgs(project.ID));
            }
          }
        }
      }
    }

    /// <summary>
    /// Asks for confirmation, removes the project from its parent folder, saves, then removes its
    /// UI and picks a new selection. A parent that is not a folder throws ArgumentException. A
    /// project not found in its parent returns without saving.
    /// </summary>
    private void RemoveProject(ICloudExplorerNode node)
    {
      IProject project = (IProject) node.SolutionItem;
      
      lock (syncRoot)
      {
        if (messageBoxService.Show(Application.Current.MainWindow, string.Format(ResourceStrings.GetString(1711098093), project.Name), ResourceStrings.GetString(1711098005), MessageBoxUIButton.YesNo, MessageBoxUIImage.Warning) == MessageBoxUIResult.Yes)
        {
          ISolutionFolder parentFolder = project.Parent as ISolutionFolder;
          if (parentFolder == null)
          {
            throw new ArgumentException();
          }

          int index = parentFolder.Items.IndexOf(project);
          if (index == -1)
            return;
          parentFolder.Items.RemoveAt(index);
          if (Save())
          {
            RemoveItemUI(project, false);
            // A parent that has its own Parent is a nested folder, and selection moves to it. At
            // root level the item now at the same index is selected, otherwise the last one.
            // Example: root [A,B,C] with B removed gives [A,C], and index 1 < 2 selects C; with C
            // removed, [A,B] and 2 is not < 2, so B is selected.
            if (parentFolder.Parent != null)
            {
              SelectItem(parentFolder.ID, true);
            }
            else
            {
              if (index < parentFolder.Items.Count)
              {
                SelectItem(parentFolder.Items[index].ID, true);
              }
              else
              {
                if (parentFolder.Items.Count > 0)
                  SelectItem(parentFolder.Items[parentFolder.Items.Count - 1].ID, true);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Follows the same confirm, remove, save and reselect steps as RemoveProject. The folder's
    /// descendants leave the model along with it, and RemoveItemUI recurses to remove their
    /// providers.
    /// </summary>
    private void RemoveFolder(ICloudExplorerNode node)
    {
      ISolutionFolder folder = (ISolutionFolder) node.SolutionItem;
      
      lock (syncRoot)
      {
        if (messageBoxService.Show(Application.Current.MainWindow, String.Format(ResourceStrings.GetString(1711098045), folder.Name), ResourceStrings.GetString(1711098209), MessageBoxUIButton.YesNo, MessageBoxUIImage.Warning) == MessageBoxUIResult.Yes)
        {
          ISolutionFolder parentFolder = folder.Parent as ISolutionFolder;
          if (parentFolder == null)
          {
            throw new ArgumentException();
          }

          int index = parentFolder.Items.IndexOf(folder);
          parentFolder.Items.RemoveAt(index);
          if (Save())
          {
            RemoveItemUI(folder, false);
            if (parentFolder.Parent != null)
            {
              SelectItem(parentFolder.ID, true);
            }
            else
            {
              if (index < parentFolder.Items.Count)
              {
                SelectItem(parentFolder.Items[index].ID, true);
              }
              else
              {
                if (parentFolder.Items.Count > 0)
                  SelectItem(parentFolder.Items[parentFolder.Items.Count - 1].ID, true);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds a priority-0 group to the File menu with one command. It uses the same key-gesture
    /// resources as the add-connection context commands and runs ShowAddNewProjectUI.
    /// </summary>
    void IMainMenuItemsProvider.PopulateMainMenu(IMainMenuService menu)
    {
      MenuItemGroup group = new MenuItemGroup
      {
        Priority = 0
      };
      MenuItemCommand command = new MenuItemCommand
      {
        Text = ResourceStrings.GetString(1711098229),
        KeyGesture = new KeyGestureInfo { Key = ResourceStrings.GetString(1711087859), Modifiers = ResourceStrings.GetString(1711087875) }
      };
      command.Executed += NewWorkspaceCommand_Executed;
      group.ItemCommands = new[] { command };
      menu.AddMenuItemGroup(StandardMainMenuPartIDs.File, group);
    }

    /// <summary>
    /// Builds the password prompt from the loading context and copies password, use-provided and
    /// remember choices back to uiParameters only when the prompt is confirmed. A cancelled prompt
    /// returns false and leaves uiParameters unchanged. Contexts not listed in the switch leave the
    /// invitation text null.
    /// </summary>
    public bool ShowWorkspacePasswordProvidingUI(WorkspacePasswordProvidingUIParameters uiParameters)
    {
      string syncProviderName = (uiParameters.SyncProviderName ?? ResourceStrings.GetString(1711098141));
      string description = null;
      
      switch (uiParameters.Context)
      {
        case WorkspaceLoadingContext.Opening:
          description = ResourceStrings.GetString(1711098145);
          break;
        case WorkspaceLoadingContext.AttemptingSyncOpen:
          description = String.Format(ResourceStrings.GetString(1711098320), syncProviderName);
          break;
        case WorkspaceLoadingContext.AttemptingSyncOverwrite:
          description = String.Format(ResourceStrings.GetString(1711098281), syncProviderName);
          break;
      }

      var parameters = new PasswordProvideParameters
      {
        DialogOwner = uiParameters.DialogOwner,
        TitleOverride = ResourceStrings.GetString(1711090367),
        InvitationText = description,
        ShowRememberPasswordOption = uiParameters.ShowRememberPasswordOption
      };

      // Both sync contexts with a current workspace get an offer to reuse its password. An
      // overwrite gets offering text, and an open starts with UseProvidedPassword already set.
      if (uiParameters.Context == WorkspaceLoadingContext.AttemptingSyncOpen || uiParameters.Context == WorkspaceLoadingContext.AttemptingSyncOverwrite)
      {
        ISolution currentWorkspace = uiParameters.CurrentWorkspace;
        if (currentWorkspace != null)
        {
          if (uiParameters.Context == WorkspaceLoadingContext.AttemptingSyncOverwrite)
          {
            parameters.UseProvidedPasswordOfferingText = ResourceStrings.GetString(1711099502);
          }
          else
          {
            parameters.UseProvidedPassword = true;
          }

          // When the current workspace has no password, this text replaces any offering text set
          // just above.
          if (!currentWorkspace.HasPassword)
          {
            parameters.UseProvidedPasswordOfferingText = ResourceStrings.GetString(1711099415);
          }
        }
      }

      if (!passwordService.Value.ShowProvidePasswordUI(parameters))
      {
        return false;
      }

      uiParameters.Password = parameters.Password;
      uiParameters.UseProvidedPassword = parameters.UseProvidedPassword;
      uiParameters.RememberPassword = parameters.RememberPassword;

      return true;
    }

    /// <summary>
    /// Passes the cancelled-prompt parameters to a context whose handler runs through the shell's
    /// Invoke.
    /// </summary>
    public void ShowWorkspacePasswordProvidingCancelledUI(WorkspacePasswordProvidingCancelledUIParameters uiParameters)
    {
      PasswordCancelContext context = new PasswordCancelContext();
      context.cancelParameters = uiParameters;
      shellService.Value.Invoke(context.OnCancelled);
    }

    /// <summary>
    /// Runs a full rebuild that raises ItemsRefreshed, as the target of the shell Invoke in
    /// OnSolutionChanged.
    /// </summary>
    private void RefreshAfterSolutionChange()
    {
      RefreshItems(false);
    }
    
    private void NewWorkspaceCommand_Executed(object sender, MenuItemCommandExecutedEventArgs e)
    {
      ShowAddNewProjectUI();
    }

    private sealed partial class FileDragContext
    {
      /// <summary>
      /// Holds the drag args so the import providers' check can read the dragged data and set
      /// Effects.
      /// </summary>
      public DragEventArgs dragArgs;
      public string connectionName;
    }

    private sealed partial class FileDropContext
    {
      public DragEventArgs dropArgs;
      public string importedName;
    }

    private sealed partial class SaveWorkflowState
    {
      /// <summary>
      /// Shared between Save and the worker callbacks across both operation runs; the controller
      /// field gives those callbacks access back to this instance.
      /// </summary>
      public WorkspaceExplorerController controller;
      public WorkspaceSaveParameters saveParameters;
      /// <summary>
      /// Set by the first-pass worker; Save reads it to decide whether the conflict path runs.
      /// </summary>
      public bool saved;
      public Guid? syncItemId;
      /// <summary>
      /// Result of the resolved pass; Save resets it to false before that pass and returns it.
      /// </summary>
      public bool saveAllowed;
    }

    private sealed partial class ItemLookupContext
    {
      /// <summary>
      /// The parent item that AddItemUI's provider lookup matches against.
      /// </summary>
      public ISolutionItem targetItem;
    }

    private sealed partial class ItemRemovalContext
    {
      public ISolutionItem removedItem;
      /// <summary>
      /// Filled by CollectProvider with the providers that RefreshItemUI then refreshes.
      /// </summary>
      public List<ICloudUIProvider> providersToRemove;
      public WorkspaceExplorerController controller;
    }

    private sealed partial class PasswordCancelContext
    {
      public WorkspacePasswordProvidingCancelledUIParameters cancelParameters;
    }
  }
}
