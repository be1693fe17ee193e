/*
 * Presents a list of file-system nodes through the IFileListView interface by wrapping the
 * FileList control for selection, focus, scrolling and hit testing. Callers assign NodeCollection,
 * which becomes the list's ItemsSource. Focus changes on item containers raise ActiveItemChanged
 * and record lastFocusedItem, which OnCleanUpVirtualizedItem keeps from being recycled. Mouse
 * movement drives hover tracking: TrackHoveredItem restarts a DispatcherTimer, and its tick opens
 * a tooltip only if the same item is still under the mouse. Layout updates and button presses
 * close or cancel that tooltip, and a mouse selection is stopped when the press lands on an item's
 * image or text or when a MouseSelectionStarting subscriber cancels.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace Dialogs
{
    internal sealed partial class FileListControl : global::System.Windows.Controls.UserControl, IFileListView
    {
        /// <summary>
        /// Shared by all instances. -1 means not yet computed, so GetToolTipDelay reads the
        /// framework default once and caches it.
        /// </summary>
        private static int toolTipDelay = -1;

        private global::System.Windows.Controls.ItemsPresenter itemsPresenter;
        private ISortableCollectionView nodeCollection;
        /// <summary>
        /// Data item, not its container, last seen focused. It is cleared when NodeCollection
        /// changes so an item from an old collection is not held.
        /// </summary>
        private object lastFocusedItem;
        private bool isInitializing;
        private IFileSystemProvider fileSystemProvider;
        private IFileSystemUIDataProvider uiDataProvider;
        private bool showHiddenItems;
        private bool isReadOnly;
        /// <summary>
        /// Container under the mouse as tracked by TrackHoveredItem. The timer tick shows a tooltip
        /// only if this still matches the item under the mouse when it fires.
        /// </summary>
        private global::System.Windows.Controls.ListViewItem hoveredItem;
        private readonly DispatcherTimer toolTipTimer;

        public event EventHandler ActiveItemChanged;

        public event global::System.Windows.Controls.SelectionChangedEventHandler SelectionChanged;

        public event EventHandler<NavigationEventArgs> MouseSelectionStarting;

        public FileListControl()
        {
            this.InitializeComponent();
            // The interval is the cached hover delay, and Background priority lets the tick run
            // after pending input and layout work.
            this.toolTipTimer = new DispatcherTimer(TimeSpan.FromMilliseconds((double)GetToolTipDelay()), DispatcherPriority.Background, new EventHandler(this.OnToolTipTimerTick), System.Windows.Threading.Dispatcher.CurrentDispatcher);
            // Registered through AddHandler so focus events routed up from item containers inside
            // the list reach HandleFocusChange.
            base.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(this.HandleGotFocus));
            base.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(this.HandleLostFocus));
            // The padding change needs the selector's template in place, so it waits for Loaded.
            this.ItemsSelector.Loaded += new RoutedEventHandler(this.OnSelectorLoaded);
        }

        private void OnSelectorLoaded(object sender, RoutedEventArgs e)
        {
            // Looks up a named Border in the selector's visual tree using a key from
            // ResourceStrings. If it is not found, nothing changes.
            System.Windows.Controls.Border border = VisualTreeUtilities.GetVisualChild(this.ItemsSelector, ResourceStrings.GetString(1711088842)) as System.Windows.Controls.Border;
            if (border != null)
            {
                border.Padding = default(Thickness);
            }
        }

        private void OnCleanUpVirtualizedItem(object sender, global::System.Windows.Controls.CleanUpVirtualizedItemEventArgs e)
        {
            // Cancelling cleanup keeps the container of the last focused item alive under
            // virtualization, so focus can return to it after it scrolls out of view.
            if (e.Value == this.lastFocusedItem)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Setting Handled stops the mouse selection from starting. The checks run in order: image
        /// or inline text hit, then the character hit test on a text block, then the subscribers'
        /// veto.
        /// </summary>
        private void OnMouseSelectionBegin(DependencyObject sender, MouseSelectionBeginEventArgs e)
        {
            var point = e.GetPosition(this.ItemsSelector);
            var inputElement = (DependencyObject)this.ItemsSelector.InputHitTest(point);
            var listViewItem = this.GetItemAt(point);
            if (listViewItem != null)
            {
                var fileSystemNode = listViewItem.DataContext as IFileSystemNode;
                if (fileSystemNode != null)
                {
                    // A press on an item's icon or inline text content is left to the item instead
                    // of starting a selection.
                    if (inputElement is global::System.Windows.Controls.Image || inputElement is global::System.Windows.Documents.TextElement)
                    {
                        e.Handled = true;
                        return;
                    }
                    global::System.Windows.Controls.TextBlock textBlock = inputElement as global::System.Windows.Controls.TextBlock;
                    if (textBlock != null)
                    {
                        try
                        {
                            // With snapToText false, the call returns null when the point is not
                            // over actual characters, so a press on a text block's blank area
                            // still starts selection. An ArgumentException from the call is
                            // treated the same way.
                            if (textBlock.GetPositionFromPoint(this.ItemsSelector.TranslatePoint(point, textBlock), false) != null)
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                        catch (ArgumentException) { }
                    }
                }
                // This is also reached when the item's DataContext is not an IFileSystemNode, in
                // which case the event args carry null.
                var eventHandler = this.MouseSelectionStarting;
                if (eventHandler != null)
                {
                    var args = new NavigationEventArgs(fileSystemNode);
                    eventHandler(this, args);
                    if (args.Cancel)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Enforces a 1000 ms floor. If the framework default is 400 ms, the result is 1000; if it
        /// is 1500, it stays 1500. If there is no metadata, -1 is raised to 1000.
        /// </summary>
        private static int GetToolTipDelay()
        {
            if (FileListControl.toolTipDelay >= 0)
            {
                return FileListControl.toolTipDelay;
            }
            var defaultMetadata = System.Windows.Controls.ToolTipService.InitialShowDelayProperty.DefaultMetadata;
            if (defaultMetadata != null)
            {
                FileListControl.toolTipDelay = (int)defaultMetadata.DefaultValue;
            }
            if (FileListControl.toolTipDelay < 1000)
            {
                FileListControl.toolTipDelay = 1000;
            }
            return FileListControl.toolTipDelay;
        }

        public void Refresh()
        {
        }

        public global::System.Windows.Controls.Primitives.Selector ItemsSelector
        {
            get
            {
                return this.FileList;
            }
        }

        public global::System.Windows.Controls.ItemsPresenter ItemsHost
        {
            get
            {
                // The lookup repeats on each access until the list's template has produced an
                // ItemsPresenter, then the result is cached.
                if (this.itemsPresenter != null)
                {
                    return this.itemsPresenter;
                }
                this.itemsPresenter = VisualTreeUtilities.GetVisualChild<global::System.Windows.Controls.ItemsPresenter>(this.FileList);
                return this.itemsPresenter;
            }
        }

        public ISortableCollectionView NodeCollection
        {
            get
            {
                return this.nodeCollection;
            }
            set
            {
                // Assigning the same reference again neither resets focus tracking nor rebinds the
                // list.
                if (this.nodeCollection == value)
                {
                    return;
                }
                this.nodeCollection = value;
                this.lastFocusedItem = null;
                this.FileList.ItemsSource = this.nodeCollection;
            }
        }

        public object FocusedItem
        {
            get
            {
                // Returns a data item only when the focused element of this control's focus scope
                // is itself a ListViewItem inside FileList. Focus on a child element within an
                // item yields null.
                global::System.Windows.DependencyObject focusScope = global::System.Windows.Input.FocusManager.GetFocusScope(this);
                if (focusScope != null)
                {
                    global::System.Windows.IInputElement focusedElement = global::System.Windows.Input.FocusManager.GetFocusedElement(focusScope);
                    if (focusedElement != null && VisualTreeUtilities.IsAncestorOfEx(this.FileList, (DependencyObject)focusedElement))
                    {
                        global::System.Windows.Controls.ListViewItem listViewItem = focusedElement as global::System.Windows.Controls.ListViewItem;
                        if (listViewItem != null)
                        {
                            return listViewItem.DataContext;
                        }
                    }
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // This may scroll the list so a virtualized container gets realized.
                global::System.Windows.Controls.ListViewItem listViewItem = this.ContainerFromItem(value);
                if (listViewItem != null && this.ShowHiddenItems)
                {
                    listViewItem.Focus();
                }
            }
        }

        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            this.HandleFocusChange(e, true);
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            this.HandleFocusChange(e, false);
        }

        private void HandleFocusChange(RoutedEventArgs routedEventArgs, bool hasFocus)
        {
            var listViewItem = routedEventArgs.OriginalSource as global::System.Windows.Controls.ListViewItem;
            // Only focus changes whose original source is an item container under this control
            // raise the event, and gaining and losing focus are handled alike.
            if (listViewItem == null || !this.IsAncestorOf(listViewItem))
            {
                return;
            }
            this.OnActiveItemChanged(EventArgs.Empty);
        }

        private void OnActiveItemChanged(EventArgs e)
        {
            // When focus is lost, FocusedItem is usually null, so lastFocusedItem keeps the
            // previous value.
            object focusedItem = this.FocusedItem;
            if (focusedItem != null)
            {
                this.lastFocusedItem = focusedItem;
            }
            var eventHandler = this.ActiveItemChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        public bool IsInitializing
        {
            get
            {
                return this.isInitializing;
            }
        }

        private void SetIsInitializing(bool value)
        {
            this.isInitializing = value;
        }

        void IFileListView.BeginInitialization()
        {
            // Defers the list's initialization work until EndInitialization, and IsInitializing
            // stays true in between.
            this.FileList.BeginInit();
            this.SetIsInitializing(true);
        }

        void IFileListView.EndInitialization()
        {
            this.FileList.EndInit();
            this.SetIsInitializing(false);
        }

        public System.Collections.IList SelectedItems
        {
            get
            {
                return this.FileList.SelectedItems;
            }
        }

        public bool IsUpdatingSelection
        {
            get
            {
                return this.FileList.IsUpdatingSelectedItems;
            }
        }

        public void BeginSelectionUpdate()
        {
            this.FileList.BeginUpdateSelectedItems();
        }

        public void EndSelectionUpdate()
        {
            this.FileList.EndUpdateSelectedItems();
        }

        public void ScrollItemIntoView(object pathNode)
        {
            this.FileList.ScrollIntoView(pathNode);
        }

        /// <summary>
        /// Returns false only for a negative index, an empty list or an index past the end. With 5
        /// items, index 5 gives false and index 4 gives true, even when no container could be
        /// realized.
        /// </summary>
        public bool TryFocusIndex(int index)
        {
            if (index < 0 || this.FileList.Items.Count == 0)
            {
                return false;
            }
            if (index > this.FileList.Items.Count - 1)
            {
                return false;
            }
            var listViewItem = this.ContainerFromIndex(index);
            if (listViewItem != null && !listViewItem.IsFocused)
            {
                listViewItem.Focus();
            }
            return true;
        }

        /// <summary>
        /// An item scrolled out of view under virtualization may have no container. ScrollIntoView
        /// realizes it and the lookup is retried once, returning null if it still fails.
        /// </summary>
        private global::System.Windows.Controls.ListViewItem ContainerFromItem(object item)
        {
            if (item == null)
            {
                return null;
            }
            var result = (global::System.Windows.Controls.ListViewItem)this.FileList.ItemContainerGenerator.ContainerFromItem(item);
            if (result == null)
            {
                this.FileList.ScrollIntoView(item);
                result = (global::System.Windows.Controls.ListViewItem)this.FileList.ItemContainerGenerator.ContainerFromItem(item);
            }
            return result;
        }

        /// <summary>
        /// Index-based counterpart of ContainerFromItem, with the same single retry after
        /// scrolling.
        /// </summary>
        private global::System.Windows.Controls.ListViewItem ContainerFromIndex(int index)
        {
            if (index < 0 || index >= this.FileList.Items.Count)
            {
                return null;
            }
            var result = (global::System.Windows.Controls.ListViewItem)this.FileList.ItemContainerGenerator.ContainerFromIndex(index);
            if (result == null)
            {
                this.FileList.ScrollIntoView(this.FileList.Items[index]);
                result = (global::System.Windows.Controls.ListViewItem)this.FileList.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return result;
        }

        public IFileSystemProvider Provider
        {
            get
            {
                return this.fileSystemProvider;
            }
            set
            {
                this.fileSystemProvider = value;
            }
        }

        public IFileSystemUIDataProvider UIDataProvider
        {
            get
            {
                return this.uiDataProvider;
            }
            set
            {
                this.uiDataProvider = value;
            }
        }

        public bool ShowHiddenItems
        {
            get
            {
                return this.showHiddenItems;
            }
            set
            {
                this.showHiddenItems = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }

        private void OnFileListSelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs eventArgs)
        {
            this.SelectionChanged?.Invoke(this, eventArgs);
        }

        public IFileSystemNode GetNodeAt(global::System.Windows.Point relativePoint)
        {
            global::System.Windows.Controls.ListViewItem listViewItem = this.GetItemAt(relativePoint);
            IFileSystemNode result;
            if (listViewItem != null)
            {
                var thisNode = listViewItem.DataContext as IFileSystemNode;
                if (thisNode != null)
                {
                    result = thisNode;
                    return result;
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Walks up from the hit element until it finds a ListViewItem. It uses visual parents, or
        /// logical parents for non-visual elements such as text runs, and stops at the ListView. It
        /// returns null when nothing is hit or the hit lies outside any item.
        /// </summary>
        private global::System.Windows.Controls.ListViewItem GetItemAt(Point relativePoint)
        {
            var dependencyObject = (DependencyObject)this.FileList.InputHitTest(relativePoint);
            while (dependencyObject != null && !(dependencyObject is global::System.Windows.Controls.ListView))
            {
                var listViewItem = dependencyObject as global::System.Windows.Controls.ListViewItem;
                if (listViewItem != null)
                {
                    return listViewItem;
                }
                if (VisualTreeUtilities.IsVisual(dependencyObject))
                {
                    dependencyObject = global::System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
                }
                else
                {
                    dependencyObject = global::System.Windows.LogicalTreeHelper.GetParent(dependencyObject);
                }
            }
            return null;
        }

        public void Reset()
        {
        }

        public bool IsPointOverItems(Point relativePoint)
        {
            var dependencyObject = (DependencyObject)this.FileList.InputHitTest(relativePoint);
            if (dependencyObject == null)
            {
                return false;
            }
            // The point counts as over items only when the hit element sits inside an
            // ItemsPresenter, not elsewhere in the list's template.
            if (VisualTreeUtilities.GetVisualParent<global::System.Windows.Controls.ItemsPresenter>(dependencyObject, true) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Anchors popups at the container of the last entry in SelectedItems. The target stays
        /// null when nothing is selected or that container is not realized, and placement is Bottom
        /// either way.
        /// </summary>
        public void GetPlacementTarget(out UIElement placementTarget, out global::System.Windows.Controls.Primitives.PlacementMode placement)
        {
            placementTarget = null;
            placement = global::System.Windows.Controls.Primitives.PlacementMode.Bottom;
            if (this.FileList.SelectedItems.Count > 0)
            {
                placementTarget = (this.FileList.ItemContainerGenerator.ContainerFromItem(this.FileList.SelectedItems[this.FileList.SelectedItems.Count - 1]) as UIElement);
            }
        }

        public bool IsMouseSelectionIdle
        {
            get
            {
                // Idle when this control has no VirtualizingWrapPanel, or when the selector
                // reports no mouse selection in progress.
                return VisualTreeUtilities.GetVisualChild<VirtualizingWrapPanel>(this) == null ||
                       !VirtualizingWrapPanelMouseSelector.GetIsMouseSelectionInProgress(this.ItemsSelector);
            }
        }

        public bool IsEditing
        {
            get
            {
                return false;
            }
        }

        public bool IsSelectionEmpty
        {
            get
            {
                return false;
            }
        }

        private void OnToolTipTimerTick(object sender, EventArgs e)
        {
            // Stopped first so the timer acts as a one-shot per hover. The checks that follow
            // abandon the tooltip if the mouse has moved to another item.
            this.toolTipTimer.Stop();
            if (this.hoveredItem == null)
            {
                return;
            }
            var listViewItem = this.GetItemAt(Mouse.GetPosition(this));
            if (this.hoveredItem != listViewItem)
            {
                return;
            }
            var pathTextBlock = VisualTreeUtilities.GetVisualChild<PathTextBlock>(this.hoveredItem);
            if (pathTextBlock == null)
            {
                return;
            }
            // Looks up the tooltip template by a resource key from ResourceStrings.
            var controlTemplate = this.FileList.TryFindResource(ResourceStrings.GetString(1711088837)) as System.Windows.Controls.ControlTemplate;
            if (controlTemplate == null)
            {
                return;
            }
            // A tooltip appears when the path text is trimmed, or when NodeAccessChecker reports
            // Visible for the node. The context's Visible or Collapsed value passes the trimmed
            // state on to the template.
            if (!pathTextBlock.IsPathTrimmed && NodeAccessChecker.GetVisibility(this.hoveredItem.DataContext as IFileSystemNode, ResourceStrings.GetString(1711088867)) != Visibility.Visible)
            {
                return;
            }
            this.hoveredItem.ToolTip = new System.Windows.Controls.ToolTip
            {
                Content = new System.Windows.Controls.ContentControl
                {
                    Template = controlTemplate,
                    DataContext = new NodeVisibilityContext<IFileSystemNode, Visibility>(this.hoveredItem.DataContext as IFileSystemNode, pathTextBlock.IsPathTrimmed ? Visibility.Visible : Visibility.Collapsed)
                },
                IsOpen = true
            };
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // The preview (tunneling) event lets hover tracking see every move before child
            // elements handle it.
            this.TrackHoveredItem(e.GetPosition(this));
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Any button press cancels a pending tooltip.
            this.toolTipTimer.Stop();
            base.OnPreviewMouseDown(e);
        }

        private void OnFileListLayoutUpdated(object sender, EventArgs e)
        {
            // Layout changes can move items under a mouse that has not moved. The tooltip is
            // hidden and then hover tracking runs again against the current mouse position.
            this.CloseToolTip(true);
            this.TrackHoveredItem(Mouse.GetPosition(this));
        }

        /// <summary>
        /// On a change of item, the timer stops and the old tooltip is removed. While any button is
        /// held, the method returns early and hoveredItem is not updated, so the first move after
        /// release still sees a change and starts the timer.
        /// </summary>
        private void TrackHoveredItem(Point relativePoint)
        {
            var listViewItem = this.GetItemAt(relativePoint);
            if (listViewItem == this.hoveredItem)
            {
                return;
            }
            this.toolTipTimer.Stop();
            this.CloseToolTip(false);
            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed || Mouse.MiddleButton == MouseButtonState.Pressed || Mouse.XButton1 == MouseButtonState.Pressed || Mouse.XButton2 == MouseButtonState.Pressed)
            {
                return;
            }
            if (listViewItem != null)
            {
                this.toolTipTimer.Start();
            }
            this.hoveredItem = listViewItem;
        }

        /// <summary>
        /// When hide is true, the tooltip is also made Hidden before closing. The ToolTip property
        /// is cleared in both cases so the timer builds a fresh one next time.
        /// </summary>
        private void CloseToolTip(bool hide)
        {
            if (this.hoveredItem == null)
            {
                return;
            }
            var tooltip = this.hoveredItem.ToolTip as System.Windows.Controls.ToolTip;
            if (tooltip != null)
            {
                if (hide)
                {
                    tooltip.Visibility = Visibility.Hidden;
                }
                tooltip.IsOpen = false;
            }
            this.hoveredItem.ToolTip = null;
        }

        public bool TryEditItem(object dataContext)
        {
            return false;
        }
    }
}
