// Missing from the first commit: written from its callers (ChassisService, ShellHost's View menu, WorkspaceExplorerController,
// the providers' AddUI/RemoveUI/RefreshNode) over the providers' ICloudExplorerNodeProvider.
// The Cloud Explorer tool window: the tree of the workspace's folders and connections, each connection's nodes from its provider.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dialogs;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Shell.Commands;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.Windows.Contracts.UI.Images;
using JalvaDor.Windows.Contracts.UI.Menu;

namespace JalvaDor.UI.Windows.Cloud.CloudExplorer
{
    [Export]
    [Export(typeof(ICloudExplorerService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CloudExplorerControl : UserControl, ICloudExplorerService, IToolWindow
    {
        const string ToolWindowID = "CloudExplorer";

        [Import]
        private IToolWindowsService toolWindowsService;

        [Import]
        private IContextMenuService contextMenuService;

        [Import(AllowDefault = true)]
        private IImageSourceFactory imageSourceFactory;

        private readonly InitializingTreeView tree = new InitializingTreeView();

        // The providers in the order they were added, each with the ID of the node it hangs under (null: a root).
        private readonly List<KeyValuePair<string, ICloudExplorerNodeProvider>> providers = new List<KeyValuePair<string, ICloudExplorerNodeProvider>>();

        private readonly Dictionary<string, NodeItem> loadedItems = new Dictionary<string, NodeItem>(StringComparer.Ordinal);

        private int updateCount;
        private bool rebuildPending;
        private string selectedNodeID;

        private EventHandler<CloudExplorerNodeDragStartEventArgs> nodeDragStart;
        private EventHandler<CloudExplorerNodeDragOverEventArgs> nodeDragOver;
        private EventHandler<CloudExplorerNodeDragDropEventArgs> nodeDragDrop;
        private Point? dragStartPoint;

        public CloudExplorerControl()
        {
            tree.AllowDrop = true;
            tree.SelectedItemChanged += OnSelectedItemChanged;
            tree.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
            tree.ContextMenuOpening += OnContextMenuOpening;
            tree.MouseDoubleClick += OnMouseDoubleClick;
            tree.KeyDown += OnKeyDown;
            tree.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            tree.PreviewMouseMove += OnPreviewMouseMove;
            tree.DragOver += OnTreeDragOver;
            tree.Drop += OnTreeDrop;
            Content = tree;
        }

        #region ICloudExplorerService

        public void Initialize()
        {
            toolWindowsService.AddToolWindow(this);
        }

        public void BringUIToFront()
        {
            toolWindowsService.MakeToolWindowVisible(ID);
        }

        public void AddNodeProvider(string parentNodeID, ICloudExplorerNodeProvider provider)
        {
            providers.Add(new KeyValuePair<string, ICloudExplorerNodeProvider>(parentNodeID, provider));
            RequestRebuild();
        }

        public void RemoveNodeProvider(ICloudExplorerNodeProvider provider)
        {
            RemoveNodeProvider(provider, false);
        }

        /// <summary>Removes the provider; with <paramref name="withChildProviders"/> also the providers hung under its nodes.</summary>
        public void RemoveNodeProvider(ICloudExplorerNodeProvider provider, bool withChildProviders)
        {
            var ownNodeIDs = new HashSet<string>(loadedItems.Values.Where(i => i.Provider == provider).Select(i => i.Node.ID), StringComparer.Ordinal);
            providers.RemoveAll(p => p.Value == provider);
            if (withChildProviders)
            {
                foreach (var child in providers.Where(p => p.Key != null && ownNodeIDs.Contains(p.Key)).Select(p => p.Value).ToArray())
                {
                    RemoveNodeProvider(child, true);
                }
            }
            RequestRebuild();
        }

        public string SelectedNodeID
        {
            get { return selectedNodeID; }
        }

        public event EventHandler<CloudExplorerSelectedNodeChangedEventArgs> SelectedNodeChanged;

        public void RefreshNode(string nodeID)
        {
            NodeItem item;
            if (nodeID == null || !loadedItems.TryGetValue(nodeID, out item))
            {
                return;
            }
            ICloudExplorerNode node = item.Provider.GetNodeByID(nodeID);
            if (node != null)
            {
                item.SetNode(node, GetImage(node));
            }
            if (item.ChildrenLoaded)
            {
                item.ChildrenLoaded = false;
                if (item.IsExpanded)
                {
                    LoadChildren(item);
                }
                else
                {
                    RemoveDescendants(item);
                    item.Items.Add(new TreeViewItem());
                }
            }
        }

        public event EventHandler<CloudExplorerProvideNodeContextMenuEventArgs> ProvideNodeContextMenu;

        public string BuildNodePath(ICloudExplorerNode node)
        {
            var names = new List<string>();
            NodeItem item;
            if (node != null && loadedItems.TryGetValue(node.ID, out item))
            {
                for (; item != null; item = item.Parent as NodeItem)
                {
                    names.Insert(0, item.Node.Name);
                }
            }
            else if (node != null)
            {
                names.Add(node.Name);
            }
            return string.Join("/", names);
        }

        public ICloudExplorerNode TryGetLoadedNodeByID(string nodeID)
        {
            NodeItem item;
            return nodeID != null && loadedItems.TryGetValue(nodeID, out item) ? item.Node : null;
        }

        #endregion

        #region Batching, selection, drag handlers (WorkspaceExplorerController)

        /// <summary>Holds back the tree's rebuilding until the matching <see cref="EndUpdate"/>.</summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && rebuildPending)
            {
                Rebuild();
            }
        }

        public void SelectNode(string nodeID)
        {
            NodeItem item;
            if (nodeID != null && loadedItems.TryGetValue(nodeID, out item))
            {
                for (var parent = item.Parent as TreeViewItem; parent != null; parent = parent.Parent as TreeViewItem)
                {
                    parent.IsExpanded = true;
                }
                item.IsSelected = true;
                item.BringIntoView();
            }
        }

        /// <summary>Selects the node where it is loaded and runs its default command, as a double click on it does (the start page's recent connections).</summary>
        public void OpenNode(ICloudExplorerNode node)
        {
            SelectNode(node.ID);
            ExecuteDefaultCommand(node, CommandExecutionOrigin.Undefined);
        }

        public void AddNodeDragStartHandler(EventHandler<CloudExplorerNodeDragStartEventArgs> handler)
        {
            nodeDragStart += handler;
        }

        public void AddNodeDragOverHandler(EventHandler<CloudExplorerNodeDragOverEventArgs> handler)
        {
            nodeDragOver += handler;
        }

        public void AddNodeDragDropHandler(EventHandler<CloudExplorerNodeDragDropEventArgs> handler)
        {
            nodeDragDrop += handler;
        }

        /// <summary>Drag over of outside data (not a node of this tree).</summary>
        public void AddDragOverHandler(DragEventHandler handler)
        {
            outsideDragOver += handler;
        }

        public void AddDropHandler(DragEventHandler handler)
        {
            outsideDrop += handler;
        }

        private DragEventHandler outsideDragOver;
        private DragEventHandler outsideDrop;

        #endregion

        #region IToolWindow

        public string ID
        {
            get { return ToolWindowID; }
        }

        public string ProviderID
        {
            get { return null; }
        }

        public string ServiceID
        {
            get { return null; }
        }

        public string Title
        {
            get { return "Cloud Explorer"; }
        }

        public string Header
        {
            get { return Title; }
        }

        public object Image
        {
            get { return null; }
        }

        public object UI
        {
            get { return this; }
        }

        public ToolWindowPositioningInfo InitialPositioningInfo
        {
            get { return new ToolWindowPositioningInfo { DockLocation = ToolWindowDockLocation.Left }; }
        }

        #endregion

        #region Tree

        private void RequestRebuild()
        {
            if (updateCount > 0)
            {
                rebuildPending = true;
                return;
            }
            Rebuild();
        }

        // Builds the tree again from the providers, keeping the expanded nodes open and the selection.
        private void Rebuild()
        {
            rebuildPending = false;
            var expanded = new HashSet<string>(loadedItems.Values.Where(i => i.IsExpanded).Select(i => i.Node.ID), StringComparer.Ordinal);
            string selected = selectedNodeID;
            loadedItems.Clear();
            tree.BeginInit();
            tree.Items.Clear();
            foreach (var entry in providers.Where(p => p.Key == null).ToArray())
            {
                AddProviderItem(tree.Items, entry.Value, expanded);
            }
            tree.EndInit();
            if (selected != null)
            {
                SelectNode(selected);
            }
        }

        private void AddProviderItem(ItemCollection items, ICloudExplorerNodeProvider provider, HashSet<string> expanded)
        {
            ICloudExplorerNode node = provider.ProviderNode;
            if (node != null)
            {
                items.Add(MakeItem(provider, node, expanded));
            }
        }

        private NodeItem MakeItem(ICloudExplorerNodeProvider provider, ICloudExplorerNode node, HashSet<string> expanded)
        {
            var item = new NodeItem(provider);
            item.SetNode(node, GetImage(node));
            loadedItems[node.ID] = item;
            item.Expanded += OnItemExpanded;
            if (expanded != null && expanded.Contains(node.ID))
            {
                LoadChildren(item, expanded);
                item.IsExpanded = true;
            }
            else if (!node.InitiallyDisplayAsLeaf || HasChildProviders(node.ID))
            {
                item.Items.Add(new TreeViewItem()); // placeholder: shows the expander until the children are loaded
            }
            return item;
        }

        private bool HasChildProviders(string nodeID)
        {
            return providers.Any(p => p.Key == nodeID);
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            var item = (NodeItem)sender;
            if (e.OriginalSource == item && !item.ChildrenLoaded)
            {
                LoadChildren(item);
            }
        }

        private async void LoadChildren(NodeItem item, HashSet<string> expanded = null)
        {
            item.ChildrenLoaded = true;
            ICloudExplorerNodeProvider provider = item.Provider;
            string parentID = item.Node.ID;
            string[] ids;
            try
            {
                ids = provider.IsChildNodesAvailableLocally ? provider.GetChildNodeIDs(parentID) : await provider.GetChildNodeIDsAsync(parentID);
            }
            catch (Exception)
            {
                ids = new string[0];
            }
            var nodes = new List<ICloudExplorerNode>();
            foreach (string id in ids ?? new string[0])
            {
                ICloudExplorerNode child = provider.IsChildNodesAvailableLocally ? provider.GetNodeByID(id) : await provider.GetNodeByIDAsync(id);
                if (child != null)
                {
                    nodes.Add(child);
                }
            }
            RemoveDescendants(item);
            foreach (ICloudExplorerNode child in nodes)
            {
                item.Items.Add(MakeItem(provider, child, expanded));
            }
            foreach (var entry in providers.Where(p => p.Key == parentID).ToArray())
            {
                AddProviderItem(item.Items, entry.Value, expanded);
            }
        }

        private void RemoveDescendants(TreeViewItem item)
        {
            foreach (var child in item.Items.OfType<NodeItem>())
            {
                RemoveDescendants(child);
                loadedItems.Remove(child.Node.ID);
            }
            item.Items.Clear();
        }

        private ImageSource GetImage(ICloudExplorerNode node)
        {
            var image = node.Image as ImageSource;
            if (image == null && node.Image != null && imageSourceFactory != null)
            {
                image = imageSourceFactory.GetImageSource(node.Image);
            }
            return image;
        }

        private static NodeItem ItemAt(DependencyObject element)
        {
            return element as NodeItem ?? VisualTreeUtilities.GetVisualParent<NodeItem>(element, true);
        }

        #endregion

        #region Selection, context menu, default command

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (tree.IsInitializing())
            {
                return;
            }
            var item = tree.SelectedItem as NodeItem;
            string id = item != null ? item.Node.ID : null;
            if (id == selectedNodeID)
            {
                return;
            }
            selectedNodeID = id;
            SelectedNodeChanged?.Invoke(this, new CloudExplorerSelectedNodeChangedEventArgs());
        }

        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            NodeItem item = ItemAt(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                item.IsSelected = true;
                item.Focus();
            }
        }

        // The node's own groups, then what the handlers of ProvideNodeContextMenu add (for the empty area: node null).
        private MenuItemGroup[] GetMenuItemGroups(ICloudExplorerNode node)
        {
            var groups = new List<MenuItemGroup>();
            if (node != null && node.ContextMenuItemGroups != null)
            {
                groups.AddRange(node.ContextMenuItemGroups);
            }
            var args = new CloudExplorerProvideNodeContextMenuEventArgs { Node = node };
            ProvideNodeContextMenu?.Invoke(this, args);
            if (args.ContextMenuItemGroups != null)
            {
                groups.AddRange(args.ContextMenuItemGroups.Where(g => !groups.Contains(g)));
            }
            return groups.Where(g => g != null && g.ItemCommands != null).ToArray();
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            NodeItem item = ItemAt(e.OriginalSource as DependencyObject);
            ICloudExplorerNode node = item != null ? item.Node : null;
            MenuItemGroup[] groups = GetMenuItemGroups(node);
            if (groups.Length == 0)
            {
                e.Handled = true;
                return;
            }
            ContextMenu menu = contextMenuService.MakeContextMenu(groups, node);
            menu.PlacementTarget = (UIElement)item ?? tree;
            menu.IsOpen = true;
            e.Handled = true;
        }

        private void ExecuteDefaultCommand(ICloudExplorerNode node, CommandExecutionOrigin origin)
        {
            MenuItemCommand command = GetMenuItemGroups(node).SelectMany(g => g.ItemCommands)
                .FirstOrDefault(c => c.IsDefault && c.IsVisible && (c.SupportsIsEnabledDelegate ? c.IsEnabledDelegate(c) : c.IsEnabled));
            if (command != null)
            {
                command.DataContext = node;
                command.Execute(new MenuItemCommandExecutedEventArgs { DataContext = node, Origin = origin });
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NodeItem item = ItemAt(e.OriginalSource as DependencyObject);
            if (item != null && e.ChangedButton == MouseButton.Left)
            {
                ExecuteDefaultCommand(item.Node, CommandExecutionOrigin.Undefined);
                e.Handled = true;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            var item = tree.SelectedItem as NodeItem;
            if (item != null && e.Key == Key.Enter)
            {
                ExecuteDefaultCommand(item.Node, CommandExecutionOrigin.KeyGesture);
                e.Handled = true;
            }
        }

        #endregion

        #region Drag and drop

        private const string NodeDataFormat = "JalvaDor.CloudExplorerNodeID";

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = ItemAt(e.OriginalSource as DependencyObject) != null ? e.GetPosition(tree) : (Point?)null;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStartPoint == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(tree) - dragStartPoint.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            dragStartPoint = null;
            NodeItem item = ItemAt(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                return;
            }
            var args = new CloudExplorerNodeDragStartEventArgs(item.Node.ID);
            nodeDragStart?.Invoke(this, args);
            if (!args.Handled || args.DragEffect == CloudExplorerNodeDragEffect.None)
            {
                return;
            }
            DragDrop.DoDragDrop(item, new DataObject(NodeDataFormat, item.Node.ID), ToDragDropEffects(args.DragEffect));
        }

        private static DragDropEffects ToDragDropEffects(CloudExplorerNodeDragEffect effect)
        {
            return effect == CloudExplorerNodeDragEffect.Move ? DragDropEffects.Move
                : effect == CloudExplorerNodeDragEffect.Copy ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private static DragDropMouseRelativePosition GetRelativePosition(NodeItem item, DragEventArgs e)
        {
            if (item == null)
            {
                return DragDropMouseRelativePosition.Unknown;
            }
            var header = item.HeaderElement;
            double height = header.ActualHeight;
            double y = e.GetPosition(header).Y;
            if (height <= 0)
            {
                return DragDropMouseRelativePosition.Unknown;
            }
            return y < height / 4 ? DragDropMouseRelativePosition.Top
                : y < height / 2 ? DragDropMouseRelativePosition.MiddleTop
                : y < height * 3 / 4 ? DragDropMouseRelativePosition.MiddleBottom
                : DragDropMouseRelativePosition.Bottom;
        }

        private void OnTreeDragOver(object sender, DragEventArgs e)
        {
            string draggedID = e.Data.GetData(NodeDataFormat) as string;
            if (draggedID == null)
            {
                e.Effects = DragDropEffects.None;
                outsideDragOver?.Invoke(this, e);
                e.Handled = true;
                return;
            }
            NodeItem target = ItemAt(e.OriginalSource as DependencyObject);
            var args = new CloudExplorerNodeDragOverEventArgs(draggedID, target != null ? target.Node.ID : null, e.KeyStates.ToString());
            nodeDragOver?.Invoke(this, args);
            e.Effects = args.Handled && !args.IsUseless ? ToDragDropEffects(args.DragEffect) : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnTreeDrop(object sender, DragEventArgs e)
        {
            string draggedID = e.Data.GetData(NodeDataFormat) as string;
            if (draggedID == null)
            {
                outsideDrop?.Invoke(this, e);
                e.Handled = true;
                return;
            }
            NodeItem target = ItemAt(e.OriginalSource as DependencyObject);
            nodeDragDrop?.Invoke(this, new CloudExplorerNodeDragDropEventArgs(draggedID, target != null ? target.Node.ID : null, GetRelativePosition(target, e)));
            e.Handled = true;
        }

        #endregion

        /// <summary>A tree item showing one node: its image and name.</summary>
        private sealed class NodeItem : TreeViewItem
        {
            private readonly Image image = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
            private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

            public NodeItem(ICloudExplorerNodeProvider provider)
            {
                Provider = provider;
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(image);
                panel.Children.Add(text);
                Header = panel;
            }

            public ICloudExplorerNodeProvider Provider { get; private set; }

            public ICloudExplorerNode Node { get; private set; }

            public bool ChildrenLoaded { get; set; }

            public FrameworkElement HeaderElement
            {
                get { return (FrameworkElement)Header; }
            }

            public void SetNode(ICloudExplorerNode node, ImageSource imageSource)
            {
                Node = node;
                text.Text = node.Name;
                image.Source = imageSource;
                image.Visibility = imageSource != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
