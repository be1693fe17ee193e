/*
 * A WPF user control that shows the contents of one file-system location in a swappable list
 * control and keeps its current location, selection, focus, sort order and highlight state.
 * Initialize wires the provider, change monitoring, the clipboard watcher and the breadcrumbs.
 * Setting CurrentLocationID goes through ChangeLocation, which stores the path as a setting,
 * refreshes the items and raises CurrentLocationChanged. Setting ViewMode goes through
 * ApplyViewMode and SetView, which build a new list control, move every handler and setting onto
 * it and swap it into rootGrid. Settings are keyed by SettingsPrefix, and a null or empty prefix
 * turns persistence off.
 */
namespace Dialogs
{
    using JalvaDor.Contracts.Files.FileSystem.Monitoring;
    using JalvaDor.Contracts.Files.FileSystem.Provider;
    using JalvaDor.Contracts.Files.FileSystem.UI;
    using JalvaDor.Contracts.Files.FileSystem.UI.Support;
    using JalvaDor.Contracts.Shell.Clipboard;
    using JalvaDor.Framework;
    using JalvaDor.UI.Windows.Presentation;
    using JalvaDor.UI.Windows.Presentation.Controls;
    using JalvaDor.UI.Windows.Utilities.Input;
    using JalvaDor.Windows.Contracts.UI.Files;
    using JalvaDor.Windows.Contracts.UI.Input;
    using Gapotchenko.FX;
    using Gapotchenko.FX.Linq;
    using Gapotchenko.FX.Threading;
    using Microsoft.WindowsAPICodePack.Shell;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using WinForms = System.Windows.Forms;

    sealed partial class FileSystemView
        : UserControl,
          IFileSystemUI,
          IClipboardSupportAgent,
          IFocusScope,
          IWindowsFileSystemUI
    {
        /// <summary>
        /// Replaces the hosted list control. It detaches this view's handlers from the old list,
        /// attaches the same set to the new one, copies the current state onto it and swaps the two
        /// in rootGrid.
        /// </summary>
        private void SetView(IFileListView view)
        {
            // Passing the list that is already hosted does nothing, so its handlers are not
            // removed and added again.
            if (this.fileList == view)
                return;

            IFileListView previousList = null;

            if (this.fileList != null)
            {
                // The handlers removed here must match the ones added below one for one; otherwise
                // the old list would keep calling into this view after it is replaced.
                this.fileList.RemoveItemsChangedHandler(this.TrackCurrentNodeID);

                this.fileList.RemoveSelectionHandler(this.OnSelectionChanged);

                this.fileList.RemoveNavigationHandler(this.OnNodeRemoving);

                this.fileList.GetListBox().MouseDoubleClick -= this.HandleMouseDownClearSelection;

                this.fileList.GetListBox().MouseLeftButtonDown -= this.HandleMouseUpDeselect;

                this.fileList.GetListBox().PreviewMouseDown -= this.HandleMouseButtonFocus;

                this.fileList.GetListBox().DragEnter -= this.OnDragOver;

                this.fileList.GetListBox().DragLeave -= this.OnDragEntered;

                this.fileList.GetListBox().DragOver -= this.OnDrop;

                this.fileList.GetListBox().Drop -= this.OnDropCompleted;

                this.fileList.GetListBox().GotFocus -= this.OnPathFocusLost;

                this.fileList.GetListBox().GotKeyboardFocus -= this.OnKeyboardFocusChanged;

                previousList = this.fileList;
            }

            this.fileList = view;

            if (this.fileList != null)
            {
                // The filtered view is rebuilt from its underlying items, so the new list gets a
                // fresh view object that still holds the same items. When there are no items yet,
                // the field stays null.
                if (this.clipboardItems != null)
                    this.clipboardItems = CreateFilteredView(this.clipboardItems.UnderlyingItems);

                // Composition imports are satisfied on the new list before any handler or provider
                // is attached to it.
                this.compositionService.SatisfyImportsOnce(this.fileList);

                fileList.AddItemsChangedHandler(TrackCurrentNodeID);

                fileList.AddSelectionHandler(OnSelectionChanged);

                fileList.AddNavigationHandler(OnNodeRemoving);

                fileList.GetListBox().MouseDoubleClick += this.HandleMouseDownClearSelection;

                fileList.GetListBox().MouseLeftButtonDown += this.HandleMouseUpDeselect;

                fileList.GetListBox().PreviewMouseDown += this.HandleMouseButtonFocus;

                fileList.GetListBox().DragEnter += this.OnDragOver;

                fileList.GetListBox().DragLeave += this.OnDragEntered;

                fileList.GetListBox().DragOver += this.OnDrop;

                fileList.GetListBox().Drop += this.OnDropCompleted;

                fileList.GetListBox().GotFocus += this.OnPathFocusLost;

                fileList.GetListBox().GotKeyboardFocus += this.OnKeyboardFocusChanged;

                // The new list gets PanelActive, the provider, the alternative data provider and
                // the sortable view, so it behaves like the list it replaces.
                fileList.SetShowHiddenItems(this.PanelActive);

                fileList.SetProvider(this.FileSystemProvider);

                fileList.SetUIDataProvider(this.AlternativeDataProvider);

                fileList.SetSortingModel((ISortableCollectionView) this.clipboardItems);
            }

            // The old list is hidden only when a replacement exists, so the control never goes
            // blank while the new list is added.
            if (previousList != null && fileList != null)
                ((UIElement) previousList).Visibility = Visibility.Hidden;
            if (fileList != null)
            {
                // The new list is added and refreshed before the old one is removed.
                rootGrid.Children.Add((UIElement) fileList);
                fileList.Refresh();
            }

            // The old list is removed through the dispatcher at Render priority, after the new
            // list is already in the grid. The lambda holds on to previousList until it runs.
            if (previousList != null)
                this.Dispatcher.Invoke(() => { rootGrid.Children.Remove((UIElement) previousList); }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Routes every message from the global window-message listener to HandleWindowMessage;
        /// UnregisterHookListener undoes it.
        /// </summary>
        void RegisterHookListener(object sender, RoutedEventArgs e)
        {
            WindowListeningService.RegisterGlobalListener(this.HandleWindowMessage);
        }

        void UnregisterHookListener(object sender, RoutedEventArgs e)
        {
            // Clearing the cached owner window makes GetParentWindow look it up again after the
            // control is reattached.
            ownerWindow = null;
            this.isInitializing = false;
            WindowListeningService.UnregisterGlobalListener(this.HandleWindowMessage);
        }

        /// <summary>
        /// Caches the result of Window.GetWindow. A null result is not cached, so the lookup is
        /// retried on the next call.
        /// </summary>
        Window GetParentWindow()
        {
            if (this.ownerWindow != null)
                return this.ownerWindow;

            this.ownerWindow = Window.GetWindow(this);
            return this.ownerWindow;
        }

        /// <summary>
        /// Acts only on WM_ACTIVATE sent to this control's own top-level window and returns false
        /// in every path.
        /// </summary>
        bool HandleWindowMessage(ref WinForms.Message message)
        {
            const int WM_ACTIVATE = 0x0006;
            const int WA_CLICKACTIVE = 2;

            if (message.Msg == WM_ACTIVATE)
            {
                var window = this.GetParentWindow();
                if (window != null && new WindowInteropHelper(window).Handle == message.HWnd)
                {
                    // The low 16 bits of wParam hold the activation state. For example, 0x00010002
                    // gives 2 (WA_CLICKACTIVE, activated by a mouse click) and sets the flag,
                    // while WA_ACTIVE or WA_INACTIVE clear it.
                    if (((long)message.WParam & 0xffff) == WA_CLICKACTIVE)
                        isInitializing = true;
                    else
                        isInitializing = false;

                    if (isInitializing)
                    {
                        // For WM_ACTIVATE, lParam is the handle of the window being deactivated.
                        // isRefreshing becomes true when that window is not one of this
                        // application's WPF windows, for example when the click came from another
                        // program.
                        isRefreshing = !IsHwndAppWindow(message.LParam);
                        // OnAppClickActivated is queued at Input priority instead of running
                        // inside the message hook.
                        Dispatcher.BeginInvoke((Action) OnAppClickActivated, DispatcherPriority.Input);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when hwnd belongs to a WPF HwndSource whose root visual is a Window
        /// listed in Application.Current.Windows. A zero handle, a handle not owned by WPF, a root
        /// that is not a Window, or any exception (for example when there is no current
        /// Application) gives false.
        /// </summary>
        internal static bool IsHwndAppWindow(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
                return false;

            try
            {
                var source = HwndSource.FromHwnd(hwnd);
                if (source == null)
                    return false;

                var window = source.RootVisual as Window;
                if (window == null)
                    return false;

                return Application
                    .Current
                    .Windows
                    .Cast<Window>()
                    .Any(i => i == window);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The order matters here: the local provider must exist before the first RefreshItems, and
        /// pendingBatch gets its imports before it becomes the breadcrumbs' path service.
        /// </summary>
        public void Initialize()
        {
            this.localFileSystem = this.localFileService.GetProvider();

            this.RefreshItems();

            this.monitoringService.Value.FileSystemNodeChanged += this.GetNodeForChange;
            this.monitoringService.Value.FileSystemContainerBecameUnavailable += this.OnContainerUnavailable;

            this.clipboardWatcher.ClipboardChanged += this.OnClipboardChanged;

            this.InitializeMenuCommands();

            this.compositionService.SatisfyImportsOnce(this.pendingBatch);

            // The breadcrumb path is cleared before the new path service is attached.
            this.Breadcrumbs.Path = null;
            this.Breadcrumbs.PathService = this.pendingBatch;

            this.recentLocationsService.Value.LocationsChanged += this.OnRecentLocationsChanged;
        }

        /// <summary>
        /// The prefix is stored in searchText. Assigning a different value immediately reloads the
        /// saved location and sort order for that prefix; assigning the same value does nothing.
        /// </summary>
        public string SettingsPrefix
        {
            get
            {
                return this.searchText;
            }

            set
            {
                if (this.searchText == value)
                    return;

                this.searchText = value;
                this.RestoreSortState();
            }
        }

        /// <summary>
        /// When Details is requested while a search filter is active, the mode is recorded but not
        /// applied. GetViewMode reports previousViewMode, which is the mode actually in use.
        /// </summary>
        public FileSystemViewMode ViewMode
        {
            get
            {
                return viewMode;
            }

            set
            {
                if (this.viewMode == value)
                    return;

                this.viewMode = value;
                if (this.viewMode == FileSystemViewMode.Details)
                {
                    if (this.GetSearchFilter() != null)
                        return;
                }
                this.ApplyViewMode(this.viewMode);
            }
        }

        FileSystemViewMode GetViewMode()
        {
            return this.previousViewMode;
        }

        /// <summary>
        /// Builds a list control for the mode and swaps it in. isDisabled stays true for the whole
        /// swap and is reset in finally even if it throws. RaiseIdle runs only when the swap
        /// completes.
        /// </summary>
        void ApplyViewMode(FileSystemViewMode viewMode)
        {
            if (previousViewMode == viewMode)
                return;

            isDisabled = true;
            try
            {
                previousViewMode = viewMode;

                // The new list is created first so its Reset() result can decide whether the saved
                // selection state should refocus.
                var newList = CreateViewFor(previousViewMode);

                this.StopNodeImageWorker();

                this.GetAdjacentSelectionInfo((IEnumerable<IFileSystemNode>) null);

                if (fileList != null)
                {
                    bool doFocus = false;

                    if (this.anchorNode != null)
                    {
                        if (this.focusedNodeId != null)
                        {
                            // doFocus is set only when the remembered focused ID normally equals
                            // the anchor node's ID and the new list's Reset() returns false.
                            if (FileSystemProvider.CompareNodesByID(this.focusedNodeId, this.anchorNode.ID, IDComparisonType.Normalized))
                            {
                                if (!newList.Reset())
                                    doFocus = true;
                            }
                        }
                    }

                    this.SaveSelectionState(doFocus);
                }

                var old = fileList;
                // Whether the old list had keyboard focus is read before SetView removes it, so
                // focus can be restored on the new list.
                var oldHasFocus = fileList != null && fileList.GetListBox().IsKeyboardFocusWithin;

                this.SetView(newList);

                // The clear, layout and refocus steps run only when a list was replaced, not when
                // the first one is created.
                if (old != null)
                {
                    this.ClearItems();

                    this.UpdateItemLayout();
                    if (oldHasFocus)
                        this.FocusItemsPanel(false);
                }

                // Image loading starts again here after StopNodeImageWorker halted it for the
                // swap.
                this.QueueNodeImageLoad((IEnumerable<IFileSystemNode>) null);
            }
            finally
            {
                isDisabled = false;
            }
            this.notifier.RaiseIdle();
        }

        /// <summary>
        /// Returns true when there is no list, when the list's Reset() is true, or when there is no
        /// anchor node. Otherwise it returns true for every item except the anchor node itself,
        /// compared by reference.
        /// </summary>
        bool IsSelectionStale(object item)
        {
            if (this.GetFileList() == null)
                return true;
            if (this.GetFileList().Reset())
                return true;
            if (this.anchorNode == null)
                return true;
            return !ReferenceEquals(item, this.anchorNode);
        }

        /// <summary>
        /// Details maps to DetailsView, and every other mode maps to FileListControl.
        /// </summary>
        static IFileListView CreateViewFor(FileSystemViewMode viewMode)
        {
            IFileListView info = null;

            if (viewMode == FileSystemViewMode.Details)
                info = new DetailsView();
            else
                info = new FileListControl();

            return info;
        }

        /// <summary>
        /// The setting key combines a format string, SettingsPrefix and name. With a null or empty
        /// prefix nothing is read and null is returned; SetSetting silently drops the write in the
        /// same case.
        /// </summary>
        public string GetSetting(string name)
        {
            if (string.IsNullOrEmpty(this.SettingsPrefix))
                return null;
            return shellSettingsService.GetValue(string.Format(ResourceStrings.GetString(1711085744), this.SettingsPrefix, name));
        }

        public void SetSetting(string name, string value)
        {
            if (string.IsNullOrEmpty(this.SettingsPrefix))
                return;
            shellSettingsService.SetValue(string.Format(ResourceStrings.GetString(1711085744), this.SettingsPrefix, name), value);
        }

        /// <summary>
        /// Restores the saved location first, then the sort order.
        /// </summary>
        void RestoreSortState()
        {
            bool isStateAlreadyLoaded = false;

            string nodeID = null;

            var currentLocationPath = this.GetSetting(ResourceStrings.GetString(1711088574));
            // When no path is saved, or the path does not resolve, the default location is used.
            // Any exception skips the assignment, so the current location stays unchanged.
            // Assigning CurrentLocationID here runs ChangeLocation.
            try
            {
                if (currentLocationPath != null)
                    nodeID = this.FileSystemProvider.GetNodeIDFromPath(currentLocationPath,
                                                                       FileSystemNodeType.Container);
                this.CurrentLocationID = nodeID ?? this.DefaultLocationID;
            }
            catch
            {
            }

            // Load sorting state.

            {
                // Column and direction are parsed separately. Each one counts only if it is
                // present and parses. For example, if the column parses but the direction is
                // missing, the saved column is used with the direction from workQueue; if neither
                // parses, nothing is applied.
                isStateAlreadyLoaded = false;

                ColumnSelection criteria;

                SortField? column = null;
                string   criteriaColumn;
                if ((criteriaColumn = this.GetSetting(ResourceStrings.GetString(1711087683))) != null &&
                    System.Enum.TryParse<SortField>(criteriaColumn, out var enumResult))
                {
                    column = enumResult;
                    isStateAlreadyLoaded = true;
                }

                bool? descending = null;
                string   criteriaDescending;
                if ((criteriaDescending = this.GetSetting(ResourceStrings.GetString(1711087698))) != null &&
                    bool.TryParse(criteriaDescending, out var boolResult))
                {
                    descending = boolResult;
                    isStateAlreadyLoaded = true;
                }

                if (isStateAlreadyLoaded)
                {

                    // Any exception while building or applying the restored criteria is ignored,
                    // and the current sort order stays.
                    try
                    {
                        criteria = new ColumnSelection(column ?? this.workQueue.Column,
                                                  descending ?? this.workQueue.IsSelected());
                        this.SetSortCriteria(criteria);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a null criteria with the shared defaultWorkQueue so callers always get a value.
        /// </summary>
        void EnsureSortCriteria(ref ColumnSelection sortCriteria)
        {
            if (sortCriteria == null)
                sortCriteria = FileSystemView.defaultWorkQueue;
        }

        /// <summary>
        /// Does nothing until the sortable view exists. Otherwise it copies the view's criteria
        /// into workQueue so a rebuilt view can reuse them, installs a FileNodeComparer as the
        /// custom sort and refreshes the view.
        /// </summary>
        void ApplySort()
        {
            if (this.clipboardItems == null)
                return;

            this.workQueue = this.clipboardItems.SortCriteria;

            var comparer = new FileNodeComparer();
            comparer.SetSortKey(this.clipboardItems.SortCriteria);
            this.clipboardItems.CustomSort = comparer;
            this.clipboardItems.Refresh();

            // Remember the sorting state.
            this.SetSetting(ResourceStrings.GetString(1711087683), this.clipboardItems.SortCriteria.Column.ToString());
            this.SetSetting(ResourceStrings.GetString(1711087698), this.clipboardItems.SortCriteria.IsSelected().ToString());
        }

        /// <summary>
        /// Before the sortable view exists, the criteria are kept in workQueue so RestoreSortState
        /// and ApplySort can reuse them later.
        /// </summary>
        void SetSortCriteria(ColumnSelection newCriteria)
        {
            if (this.clipboardItems != null)
                this.clipboardItems.SortCriteria = newCriteria;
            else
                this.workQueue = newCriteria;
        }

        /// <summary>
        /// Reads the stored ID directly. Setting it runs ChangeLocation with no search path.
        /// </summary>
        public string CurrentLocationID
        {
            get
            {
                return pendingLocation;
            }
            set
            {
                this.ChangeLocation(value, null);
            }
        }

        /// <summary>
        /// When the new ID normally equals the current one, only the search filter is updated, and
        /// the items are refreshed only if TrySetSearchFilter returns true; no event is raised.
        /// Otherwise the location is stored, refreshed and announced.
        /// </summary>
        void ChangeLocation(string newCurrentLocationID, string pathToGo)
        {
            var locationID = newCurrentLocationID;

            var view = this;

            if (FileSystemProvider.CompareNodesByID(this.pendingLocation,
                                                    locationID,
                                                    IDComparisonType.Normalized))
            {
                if (TrySetSearchFilter(pathToGo))
                    this.RefreshItems();
                return;
            }

            if (this.SettingsPrefix != null)
            {
                // If the node or its path cannot be resolved, the exception is ignored and
                // navigation still goes ahead.
                try
                {
                    this.SetSetting(ResourceStrings.GetString(1711088574), this.FileSystemProvider.GetNodeByID(locationID, FileSystemNodeProperties.Path).Path);
                }
                catch
                {
                }
            }

            // The old ID is kept before it is overwritten so the event can report both IDs.
            var oldLocationID = this.pendingLocation;
            this.pendingLocation = locationID;

            this.clipboardCheckResult = null;
            TrySetSearchFilter(pathToGo);
            this.RecordLocation(false);

            // RefreshItems runs on the UI thread and finishes before CurrentLocationChanged is
            // raised.
            this.Dispatcher.Invoke(delegate
                                      {
                                          view.RefreshItems();
                                      });

            var changedArgs = new FileSystemUICurrentLocationChangedEventArgs
                                             {
                                                 OldLocationID = oldLocationID,
                                                 NewLocationID = this.pendingLocation
                                             };
            // The handler field is read once, so an unsubscribe on another thread cannot null it
            // between the check and the call.
            this.currentLocationChangedHandler?.Invoke(this, changedArgs);
            this.notifier.RaiseIdle();
        }

        /// <summary>
        /// The accessors subscribe without a lock. Each one combines or removes against a snapshot
        /// and stores the result with CompareExchange, retrying with the newly seen value whenever
        /// another thread changed the field in between.
        /// </summary>
        public event EventHandler<FileSystemUICurrentLocationChangedEventArgs> CurrentLocationChanged
        {
            add
            {
                var original = this.currentLocationChangedHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler<FileSystemUICurrentLocationChangedEventArgs>)
                                   Delegate.Combine(assumed, value);
                    original = Interlocked.CompareExchange(ref this.currentLocationChangedHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
            remove
            {
                var original = this.currentLocationChangedHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler<FileSystemUICurrentLocationChangedEventArgs>)
                                   Delegate.Remove(assumed, value);
                    original = Interlocked.CompareExchange(ref this.currentLocationChangedHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
        }

        /// <summary>
        /// Lazily caches the IDs of the selected nodes, leaving out the anchor node. The same array
        /// is returned until pendingSelection is cleared.
        /// </summary>
        public string[] SelectedNodeIDs
        {
            get
            {
                if (this.pendingSelection == null)
                {
                    if (this.fileList == null)
                        this.pendingSelection = JalvaDor.Framework.Empty<string>.Array;
                    else
                        this.pendingSelection = this.fileList
                                       .GetSelectedItems()
                                       .OfType<IFileSystemNode>()
                                       .Where(i => i != this.anchorNode)
                                       .Select(i => i.ID)
                                       .ToArray();
                }

                return this.pendingSelection;
            }
            set
            {
                // Only a new array reference counts as a change; an array with the same contents
                // but a different reference is applied again.
                if (this.pendingSelection == value)
                    return;

                this.pendingSelection = value;

                // Selects every listed node whose ID normally equals any requested ID. Requested
                // IDs that are not listed are skipped, but they stay in pendingSelection, so the
                // getter returns the array exactly as it was set.
                var nodesToSelect = this.GetFileList()
                                          .GetListBox()
                                          .Items
                                          .OfType<IFileSystemNode>()
#pragma warning disable S3828 // "Contains" should be used instead of "Any"
                                          .Where(i => this.pendingSelection.Any(id => FileSystemProvider.CompareNodesByID(id, i.ID, IDComparisonType.Normalized)))
#pragma warning restore S3828 // "Contains" should be used instead of "Any"
                                          .ToArray();

                // The clear and re-add are wrapped in Begin/EndSelectionUpdate so the list sees
                // them as one selection update.
                this.GetFileList().BeginSelectionUpdate();
                this.GetFileList().GetSelectedItems().Clear();

                foreach (var i in nodesToSelect)
                    this.GetFileList().GetSelectedItems().Add(i);

                this.GetFileList().EndSelectionUpdate();

                this.FocusItemsPanel(false);
            }
        }

        /// <summary>
        /// Same lazy caching as SelectedNodeIDs, but it holds the node objects and leaves out the
        /// anchor node.
        /// </summary>
        public IFileSystemNode[] SelectedNodes
        {
            get
            {
                if (this.selectedNodes == null)
                {
                    if (this.fileList == null)
                        this.selectedNodes = JalvaDor.Framework.Empty<IFileSystemNode>.Array;
                    else
                        this.selectedNodes = this.fileList
                                       .GetSelectedItems()
                                       .OfType<IFileSystemNode>()
                                       .Where(i => i != this.anchorNode)
                                       .ToArray();
                }

                return this.selectedNodes;
            }
        }

        /// <summary>
        /// Caches the IDs of all listed nodes except the anchor node, until ResetNodeIDCache clears
        /// the cache.
        /// </summary>
        public string[] NodeIDs
        {
            get
            {
                if (this.dragSourceIds == null)
                {
                    if (this.fileList == null)
                        this.dragSourceIds = new string[0];
                    else
                        this.dragSourceIds = this.fileList
                                       .GetListBox()
                                       .Items
                                       .OfType<IFileSystemNode>()
                                       .Where(i => i != this.anchorNode)
                                       .Select(i => i.ID)
                                       .ToArray();
                }

                return this.dragSourceIds;
            }
        }

        void ResetNodeIDCache()
        {
            this.dragSourceIds = null;
        }
        
        /// <summary>
        /// Returns null when the focused item is missing or is not a file-system node.
        /// </summary>
        public string CurrentNodeID
        {
            get
            {
                var currentNode = this.fileList.FocusedItem as IFileSystemNode;
                if (currentNode == null)
                    return null;
                return currentNode.ID;
            }
        }

        /// <summary>
        /// Subscribers are called only when notifier.ShouldNotify allows it.
        /// </summary>
        void RaiseSelectionChanged(System.EventArgs e)
        {
            if (this.notifier.ShouldNotify())
                this.nodeChangedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Uses the same lock-free compare-exchange subscription as CurrentLocationChanged.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                var original = this.nodeChangedHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler) Delegate.Combine(assumed, value);
                    original = Interlocked.CompareExchange(ref this.nodeChangedHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
            remove
            {
                var original = this.nodeChangedHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler) Delegate.Remove(assumed, value);
                    original = Interlocked.CompareExchange(ref this.nodeChangedHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
        }

        /// <summary>
        /// Assigning the same instance does nothing. Otherwise the new provider is pushed to the
        /// hosted list first, and then OnProviderChanged runs.
        /// </summary>
        public IFileSystemProvider FileSystemProvider
        {
            get
            {
                return this.activeProvider;
            }
            set
            {
                if (ReferenceEquals(this.activeProvider, value))
                    return;

                this.activeProvider = value;

                if (this.fileList != null)
                    this.fileList.SetProvider(value);

                this.OnProviderChanged();
            }
        }

        /// <summary>
        /// FileSystemProviderChanged is raised last, after the header, breadcrumb service, context
        /// provider, items and command states have been updated.
        /// </summary>
        void OnProviderChanged()
        {
            this.UpdateHeaderImage();

            this.pendingBatch.SetProvider(this.FileSystemProvider);
            this.contextInfoProvider = this
                       .contextInfoProviderService
                       .GetProvider(this.FileSystemProvider.Project,
                                    this.FileSystemProvider.ServiceName);

            this.RefreshItems();

            this.UpdateCommandStates();

            this.refreshHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The search icon is shown only when a search filter is active, no layout is pending and
        /// the breadcrumbs are not in Header style. Otherwise the provider's file-system image is
        /// shown.
        /// </summary>
        void UpdateHeaderImage()
        {
            if (this.GetSearchFilter() != null && 
                !this.isLayoutPending &&
                this.breadcrumbStyle != BreadcrumbsPathControlType.Header)
            {
                this.Breadcrumbs.Header = this.imageSourceFactory.GetImageSource(Icons.GetSearchIcon());
                return;
            }
            var supportProvider = this.uiSupportService.GetProvider(this.FileSystemProvider.Project);
            this.Breadcrumbs.Header = this.imageSourceFactory.GetImageSource(supportProvider.FileSystemImage);
        }

        public event EventHandler FileSystemProviderChanged
        {
            add
            {
                var original = this.refreshHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler) Delegate.Combine(assumed, value);
                    original = Interlocked.CompareExchange(ref this.refreshHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
            remove
            {
                var original = this.refreshHandler;
                while (true)
                {
                    var assumed = original;
                    var combined = (EventHandler) Delegate.Remove(assumed, value);
                    original = Interlocked.CompareExchange(ref this.refreshHandler, combined, assumed);
                    if (ReferenceEquals(original, assumed))
                        break;
                }
            }
        }

        public void Refresh()
        {
            this.RefreshItems();
        }

        /// <summary>
        /// The monitoring event may arrive on another thread, so the refresh is run synchronously
        /// through the dispatcher. args is passed along but not used.
        /// </summary>
        void OnContainerUnavailable(object sender, FileSystemContainerBecameUnavailableEventArgs args)
        {
            Dispatcher.Invoke((Action<FileSystemContainerBecameUnavailableEventArgs>) (args_ =>
            {
                this.Refresh();
            }), args);
        }

        /// <summary>
        /// While suppressed, the timer keeps running and the tick simply returns, so pending
        /// changes are retried on a later tick.
        /// </summary>
        void OnSettleTimerTick(object ignored, EventArgs e)
        {
            if (this.IsSuppressed())
                return;

            lock (this.changeTimer)
                this.changeTimer.Stop();

            this.ApplyPendingChanges();
        }

        /// <summary>
        /// The value is held in isDragging.
        /// </summary>
        public bool PanelActive
        {
            get
            {
                return this.isDragging;
            }
            set
            {
                this.SetPanelActive(value, true);
            }
        }

        /// <summary>
        /// The value is stored even when no list is hosted yet, and SetView applies it to the next
        /// list. Activating with updateState also moves focus to the current item.
        /// </summary>
        public void SetPanelActive(bool value, bool updateState)
        {
            if (this.isDragging == value)
                return;

            this.isDragging = value;

            if (this.fileList == null)
                return;

            if (this.fileList != null)
                this.fileList.SetShowHiddenItems(value);

            if (this.isDragging && updateState)
            {
                this.FocusCurrentItem(true);
            }
        }

        /// <summary>
        /// The flag is stored in isRenaming, while sortColumnIndex counts the highlight requests.
        /// The highlight is reapplied only when the counter disagrees with the new value.
        /// </summary>
        public bool IsInactiveHighlighted
        {
            get
            {
                return this.isRenaming;
            }
            set
            {
                if (this.isRenaming == value)
                    return;

                this.isRenaming = value;
                if (this.HasInactiveHighlight() != this.isRenaming)
                    this.SetInactiveHighlight(this.isRenaming);
            }
        }

        bool HasInactiveHighlight()
        {
            return this.sortColumnIndex > 0;
        }

        /// <summary>
        /// Does nothing while the highlight is forced on. Otherwise it is reference-counted and
        /// applies only at the 0→1 and 1→0 steps. For example, true, true, false, false moves the
        /// counter 1, 2, 1, 0 and applies true at the first step and false at the last. A further
        /// false would drop it to -1, which is clamped back to 0 and applies nothing.
        /// </summary>
        public void ChangeInactiveHighlight(bool value)
        {
            if (this.IsInactiveHighlighted)
                return;

            this.sortColumnIndex += value ? 1 : -1;
            if (this.sortColumnIndex < 0)
            {
                this.sortColumnIndex = 0;
                return;
            }
            else
            {
                bool newState;
                if (!value && this.sortColumnIndex == 0)
                    newState = false;
                else if (value && this.sortColumnIndex == 1)
                    newState = true;
                else
                    return;

                this.ApplyInactiveHighlight(this.GetFileList().GetSelectedItems().OfType<IFileSystemNode>(), newState);
            }
        }

        /// <summary>
        /// Resets the counter to 1 or 0 so later ChangeInactiveHighlight calls count from the
        /// forced state.
        /// </summary>
        void SetInactiveHighlight(bool value)
        {
            this.sortColumnIndex = value ? 1 : 0;
            this.ApplyInactiveHighlight(this.GetFileList().GetSelectedItems().OfType<IFileSystemNode>(), value);
        }
        public void Focus()
        {
            FocusCurrentItem(false);
        }

        /// <summary>
        /// Leaves focus alone when it is already inside this control.
        /// </summary>
        void FocusCurrentItem(bool focusToView)
        {
            if (this.IsKeyboardFocusWithin)
                return; // it already has keyboard focus
            this.FocusItemsPanel(focusToView);
        }

        /// <summary>
        /// Remembers the focused node's ID when the items change, so FindItemIndex can find it
        /// again after a refresh. A null focused item, or one that is not a node, keeps the
        /// previous ID.
        /// </summary>
        void TrackCurrentNodeID(object ignored, EventArgs e)
        {
            var val = this.GetFileList().FocusedItem as IFileSystemNode;
            if (val != null)
                this.focusedNodeId = val.ID;
        }

        /// <summary>
        /// An inactive panel only moves FocusedItem and does not select. An active panel selects
        /// the item found by FindItemIndex. An empty list focuses the empty view, at once if the
        /// control is loaded, otherwise later but only when selectionMayBeClobbered.
        /// </summary>
        void FocusItemsPanel(bool selectionMayBeClobbered)
        {
            if (this.fileList == null)
                return;

            if (!this.PanelActive)
            {
                var index = this.FindItemIndex();
                if (index >= 0)
                {
                    this.GetFileList().FocusedItem = this.GetFileList().GetListBox().Items[index];
                }

                return;
            }

            if (this.GetFileList().GetListBox().Items.Count > 0)
            {
                var index = this.FindItemIndex();
                if (index < 0)
                    return;

                if (this.GetFileList().TrySelectItem(index))
                {
                    if (selectionMayBeClobbered)
                        this.Dispatcher.BeginInvoke((Action) this.EnsureFocusedItemVisible, DispatcherPriority.Background);
                }
            }
            else
            {
                if (this.IsLoaded)
                    this.FocusEmptyView();
                else
                if (selectionMayBeClobbered)
                    this.Dispatcher.BeginInvoke((Action) this.FocusEmptyViewLater, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Tries each source in turn: the focused item's index, then the item whose ID matches
        /// focusedNodeId, then the list's SelectedIndex if anything is selected. It returns -1 for
        /// an empty list or when nothing matches.
        /// </summary>
        int FindItemIndex()
        {
            var listBox = this.GetFileList().GetListBox();
            if (listBox.Items.Count <= 0)
                return -1;

            var index = -1;

            if (this.GetFileList().FocusedItem != null)
                index = this.GetFileList().GetListBox().Items.IndexOf(this.GetFileList().FocusedItem);
            if (index >= 0)
                return index;

            if (this.focusedNodeId != null)
            {
                var nodes = this.GetFileList().GetListBox().Items.OfType<IFileSystemNode>();
                // The comparison key for focusedNodeId is computed once, and each item's key is
                // then compared against it.
                var focusedKey = this.FileSystemProvider.GetNodeIDComparisonKey(this.focusedNodeId, IDComparisonType.Normalized);
                var node = nodes.FirstOrDefault(i => this.FileSystemProvider.CompareNodeIDComparisonKeys(focusedKey, this.FileSystemProvider.GetNodeIDComparisonKey(i.ID, IDComparisonType.Normalized)));
                if (node != null)
                    index = this.GetFileList().GetListBox().Items.IndexOf(node);
            }

            if (index == -1 && this.GetFileList().GetSelectedItems().Count > 0)
                index = this.GetFileList().GetListBox().SelectedIndex;

            return index;
        }

        public object Surface
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Passing the same snapshot reference does nothing. Otherwise focusedNodeId is cleared
        /// when the focused node is currently selected but missing from the snapshot's SelectedIDs,
        /// or when the snapshot asks for a focus reset.
        /// </summary>
        void UpdateFilter(SelectionSnapshot snapshot)
        {
            if (this.lastSelection == snapshot)
                return;

            var isFocusedNodeListed = false;
            var isInSnapshot = false;

            if (this.focusedNodeId != null)
            {
                var focusedKey = this.FileSystemProvider.GetNodeIDComparisonKey(this.focusedNodeId, IDComparisonType.Normalized);
                // Checked against the current selection before the new snapshot is stored. With a
                // null snapshot, isInSnapshot stays false, so a focused node that is selected
                // loses its remembered ID.
                isFocusedNodeListed = this.GetFileList().GetSelectedItems().OfType<IFileSystemNode>().Any(i => this.FileSystemProvider.CompareNodeIDComparisonKeys(focusedKey, this.FileSystemProvider.GetNodeIDComparisonKey(i.ID, IDComparisonType.Normalized)));
            }

            this.lastSelection = snapshot;

            if (snapshot != null && snapshot.SelectedIDs != null && this.focusedNodeId != null)
                isInSnapshot = snapshot.SelectedIDs.Contains(this.focusedNodeId);

            if (isFocusedNodeListed && !isInSnapshot)
                this.focusedNodeId = null;

            if (snapshot != null && snapshot.ResetFocus)
                this.focusedNodeId = null;
        }

        public bool IsSuppressed()
        {
            return this.isSuppressed;
        }

        /// <summary>
        /// Also switches the hosted list to read-only. While suppressed, OnSettleTimerTick does not
        /// apply pending changes.
        /// </summary>
        public void SetSuppressed(bool newValue)
        {
            this.isSuppressed = newValue;
            var view = this.GetFileList();
            if (view != null)
                view.SetReadOnly(newValue);
        }
    }
}
