/*
 * A WPF user control that lists the contents of one location of a file system provider and keeps
 * that list in step with node change notifications. GetNodeForChange keeps only changes from the
 * current project whose parent is the current location. It queues each kept change to a background
 * worker, where CaptureSelection loads the node's display data, appends the change to the shared
 * pendingChanges list and starts a 500 ms timer. ApplyPendingChanges later drains that list in one
 * batch, merges the changes per node and applies them to the item collection, keeping focus and
 * selection stable. The file list control itself is created lazily by GetFileList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Files.Opening;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Clipboard;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Framework.Threading;
using JalvaDor.UI.Windows.Files.FileSystem;
using JalvaDor.UI.Windows.Presentation;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.UI.Windows.Utilities;
using JalvaDor.Windows.Contracts.UI.Files;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
using JalvaDor.Windows.Contracts.UI.Images;
using JalvaDor.Windows.Contracts.UI.Input;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using JalvaDor.Windows.Contracts.UI.Menu;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;

namespace Dialogs
{
    /// <summary>
    /// Interaction logic for the file system view.
    /// </summary>
    internal sealed partial class FileSystemView : UserControl, IFileSystemUI, IClipboardSupportAgent, IFocusScope, IWindowsFileSystemUI
    {
        #region Field
        /// <summary>
        /// Shared default sort column selection (by name); each instance starts its workQueue field
        /// from it.
        /// </summary>
        private static ColumnSelection defaultWorkQueue =
            new ColumnSelection(SortField.Name, false);

        /// <summary>
        /// Created on first use by GetFileList for the current view mode, so read it through that
        /// method rather than directly.
        /// </summary>
        private IFileListView fileList;
        private Window ownerWindow;
        private bool isInitializing;
        private bool isRefreshing;
        [Import]
        private IComponentCompositionService compositionService;
        private string searchText;
        private FileSystemViewMode viewMode;
        private bool isDisabled;
        private FileSystemViewMode previousViewMode;
        [Import]
        private IShellSettingsService shellSettingsService;
        [Import]
        private IMessageBoxService messageBoxService;
        [Import]
        private IFileSystemUISupportService uiSupportService;
        private string pendingLocation;
        private EventHandler<FileSystemUICurrentLocationChangedEventArgs> currentLocationChangedHandler;
        private string[] pendingSelection;
        private IFileSystemNode[] selectedNodes;
        private string[] dragSourceIds;
        private readonly ViewNotifier notifier;
        private EventHandler nodeChangedHandler;
        private IFileSystemProvider activeProvider;
        private EventHandler refreshHandler;
        [Import]
        private Lazy<IFileSystemMonitoringService> monitoringService;
        [Import]
        private IClipboardWatcherService clipboardWatcher;
        private ILocalFileSystemProvider localFileSystem;
        private IFileSystemContextInfoProvider contextInfoProvider;
        private bool isDragging;
        private bool isRenaming;
        private int sortColumnIndex;
        private string focusedNodeId;
        private SelectionSnapshot lastSelection;
        /// <summary>
        /// Volatile because the flag can be read from threads other than the UI thread.
        /// </summary>
        private volatile bool isClosing;
        private IFileSystemNode anchorNode;
        [Import]
        private IImageSourceFactory imageSourceFactory;
        [Import]
        private IShellService shellService;
        private Thread refreshThread;
        private bool isNavigating;
        private bool isBusy;
        private IFileSystemUIDataProvider dataProvider;
        private EventHandler changeHandler;
        private string currentPath;
        private ClipboardItemList clipboardItems;
        private bool isEditing;
        private bool isSearching;
        [Import]
        private IFileSystemContextMenuService contextMenuService;
        private IDisposable subscription;
        private Point? dragStartPoint;
        private bool isDragOver;
        private bool isDropAllowed;
        private bool isDropPending;
        private FilesDragAndDropData dragData;
        private string dropTargetId;
        private DragDropEffects? dragEffect;
        [Import]
        private IShellResourceLocationService resourceLocationService;
        private string resourceLocation;
        [Import]
        private ILocalFileSystemService localFileService;
        private FilesDragAndDropData dragDataCache;
        private IDataObject dataObject;
        private IDataObject currentDataObject;
        [Import]
        private Lazy<IWorkspaceManagementService> workspaceManagement;
        [Import]
        private IFileSystemProviderService providerService;
        private int cutHashCode;
        private string lastClipboardText;
        [Import]
        private Lazy<IFileOperationsUIControlService> fileOperationsService;
        private IFileSystemNode hoveredNode;
        [Import]
        private Lazy<IFileSystemRecentLocationsService> recentLocationsService;
        private bool isRecentVisible;
        private FileSystemDataObject clipboardDataObject;
        private bool isLoadingMenu;
        private string lastStatusText;
        private bool? clipboardCheckResult;
        [Import]
        private Lazy<IMenuService> menuService;
        [Import]
        private Lazy<IContextMenuService> contextMenuHost;
        private MenuItemCommand openCommand;
        private MenuItemCommand openInNewWindowCommand;
        private MenuItemCommand copyCommand;
        private MenuItemGroup clipboardGroup;
        private MenuItemCommand cutCommand;
        private MenuItemGroup editGroup;
        private MenuItemCommand pasteCommand;
        private MenuItemCommand deleteCommand;
        private MenuItemCommand renameCommand;
        private MenuItemGroup newGroup;
        private MenuItemCommand newFolderCommand;
        private MenuItemGroup viewGroup;
        private MenuItemCommand refreshCommand;
        private MenuItemGroup sortGroup;
        private MenuItemCommand sortByNameCommand;
        private MenuItemCommand sortByDateCommand;
        private MenuItemCommand sortBySizeCommand;
        private MenuItemGroup sortOptionsGroup;
        private MenuItemCommand propertiesCommand;
        private MenuItemCommand selectAllCommand;
        private MenuItemGroup selectionGroup;
        private MenuItemGroup contextMenuGroup;
        private MenuItemCommand showHiddenCommand;
        private bool isMenuBuilt;
        [Import]
        private IPropertyEditorService propertyEditorService;
        [Import]
        private IFileOpeningService fileOpeningService;
        [Import]
        private IFileSystemContextInfoProviderService contextInfoProviderService;
        private string breadcrumbPath;
        private bool isBreadcrumbVisible;
        private bool isPathEditing;
        private string pathText;
        private FilesDragAndDropData dragData2;
        private BreadcrumbsPathControlType? breadcrumbStyle;
        private bool isLayoutPending;
        private string filterText;
        private EventHandler locationChangedHandler;
        private bool isFocusRestoring;
        private Thread backgroundThread;
        private bool isInitialized;

        /// <summary>
        /// Filled by CaptureSelection on the worker thread and drained by ApplyPendingChanges;
        /// every access locks the list itself.
        /// </summary>
        private List<PendingNodeChange> pendingChanges = new List<PendingNodeChange>();
        /// <summary>
        /// The queue worker is built only when the first node change is queued, so views that never
        /// receive changes never create it.
        /// </summary>
        private Lazy<ThreadPoolQueueWorker> workerLazy = new Lazy<ThreadPoolQueueWorker>(() => new ThreadPoolQueueWorker());
        /// <summary>
        /// Starts as the shared default selection, so it refers to the same static instance until
        /// it is reassigned.
        /// </summary>
        private ColumnSelection workQueue = defaultWorkQueue;
        private readonly PendingChanges pendingBatch = new PendingChanges();
        private readonly DispatcherTimer dragDropTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
        /// <summary>
        /// Settle delay for node changes: CaptureSelection starts this timer on the first queued
        /// change, so bursts of events within about 500 ms end up in one batch.
        /// </summary>
        private readonly DispatcherTimer changeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private readonly DispatcherTimer idleTimer = new DispatcherTimer();
        private readonly DispatcherTimer statusTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
        /// <summary>
        /// Runs at Background priority on the dispatcher of the thread that constructs the control,
        /// so its ticks wait until higher-priority work such as layout and input is done.
        /// </summary>
        private readonly DispatcherTimer layoutTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher.CurrentDispatcher) { Interval = TimeSpan.FromMilliseconds(1) };
        private object lockObject = new object();
        private readonly DispatcherTimer clipboardTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        /// <summary>
        /// -1 means no history entry is selected yet.
        /// </summary>
        private int historyIndex = -1;
        private readonly List<HistoryEntry> changeEntries = new List<HistoryEntry>();
        private List<IFileSystemNode> nodeCache = new List<IFileSystemNode>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the FileSystemView class.
        /// </summary>
        public FileSystemView()
        {
            // Loads the XAML-defined content first, so named child elements exist before any
            // handler below can run.
            InitializeComponent();

            // Each timer is wired once here; afterwards the timers are only started and stopped.
            layoutTimer.Tick += StopSelectionTimer;
            idleTimer.Tick += OnLoadTimerTick;
            statusTimer.Tick += OnStatusTimerTick;
            dragDropTimer.Tick += OnDragLeave;
            clipboardTimer.Tick += SyncClipboardDataObject;
            changeTimer.Tick += OnSettleTimerTick;

            // Created here rather than at the field so it can take this instance, which is why the
            // field can be readonly.
            notifier = new ViewNotifier(this);

            // Registration is tied to the control's lifetime in the visual tree: Loaded registers
            // and Unloaded unregisters, and both can run more than once.
            this.Loaded += RegisterHookListener;
            this.Unloaded += UnregisterHookListener;
        }
        #endregion

        #region Node changes
        /// <summary>
        /// Runs on the worker thread. It checks again that the change still belongs to the current
        /// project and location, because the user may have navigated away while the change waited
        /// in the queue.
        /// </summary>
        private void CaptureSelection(PendingNodeChange change)
        {
            IFileSystemProvider provider = FileSystemProvider;
            if (change.ProjectID != ((ISolutionItem)provider.Project).ID)
                return;
            if (!FileSystemProviderExtensions.CompareNodesByID(provider, provider.GetParentNodeID(change.FileNodeID), CurrentLocationID, IDComparisonType.Default))
                return;

            // Removed changes keep ChangeKind.None, because they skip node loading below.
            ChangeKind kind = ChangeKind.None;
            switch (change.ChangeType)
            {
                case FileSystemNodeChangeType.Added:
                    kind = ChangeKind.Created;
                    break;
                case FileSystemNodeChangeType.Changed:
                    kind = ChangeKind.Changed;
                    break;
                case FileSystemNodeChangeType.Renamed:
                    kind = ChangeKind.Renamed;
                    break;
            }

            FileSystemNodeChangeType changeType = change.ChangeType;
            if (changeType == FileSystemNodeChangeType.Added || changeType == FileSystemNodeChangeType.Renamed || changeType == FileSystemNodeChangeType.Changed)
            {
                try
                {
                    // The provider is asked only for the properties the current view mode needs
                    // for this kind of change. The result is copied into a fresh FileSystemNode,
                    // so the item shown in the list never shares state with the provider's object.
                    IFileSystemNode node = provider.GetNodeByID(change.FileNodeID, GetNodeProperties(GetViewMode(), kind));
                    change.Node = PopulateViewNode(new FileSystemNode(), node, false, kind);
                }
                catch
                {
                    // If the node cannot be read (for example, it was already deleted again), the
                    // change is dropped, and no half-filled change reaches the batch.
                    return;
                }
            }

            lock (pendingChanges)
            {
                pendingChanges.Add(change);
            }

            // The lock makes sure only one worker call sees the timer stopped and starts it; the
            // timer's Tick handler processes the batch.
            lock (changeTimer)
            {
                if (!changeTimer.IsEnabled)
                    changeTimer.Start();
            }
        }

        /// <summary>
        /// Processes one batch of captured changes. It first merges them per node comparison key,
        /// then removes, adds, renames and updates items in that order inside a single notifier
        /// update.
        /// </summary>
        private void ApplyPendingChanges()
        {
            // Without an item collection there is nothing to update. The queued changes stay in
            // pendingChanges until a later call.
            if (clipboardItems == null)
                return;

            PendingNodeChange[] changes;
            // Copy and clear under the lock, so the worker can keep adding changes while this
            // batch is processed outside the lock.
            lock (pendingChanges)
            {
                changes = new PendingNodeChange[pendingChanges.Count];
                pendingChanges.CopyTo(changes);
                pendingChanges.Clear();
            }
            if (changes.Length == 0)
                return;

            IFileSystemProvider provider = FileSystemProvider;
            string locationID = CurrentLocationID;
            // All maps use ordinal string comparison on the provider's comparison keys, so two IDs
            // that the provider treats as equal fall on one entry.
            Dictionary<string, FileSystemNode> addedNodes = new Dictionary<string, FileSystemNode>(StringComparer.Ordinal);
            Dictionary<string, FileSystemNode> changedNodes = new Dictionary<string, FileSystemNode>(StringComparer.Ordinal);
            HashSet<string> removedKeys = new HashSet<string>(StringComparer.Ordinal);
            Dictionary<string, PendingRename> renamedNodes = new Dictionary<string, PendingRename>(StringComparer.Ordinal);

            foreach (PendingNodeChange change in changes)
            {
                // The same project and location checks are repeated, because the location may have
                // changed between capture and now.
                if (change.ProjectID != ((ISolutionItem)provider.Project).ID)
                    continue;
                if (!FileSystemProviderExtensions.CompareNodesByID(provider, provider.GetParentNodeID(change.FileNodeID), locationID, IDComparisonType.Default))
                    continue;

                string key = provider.GetNodeIDComparisonKey(change.FileNodeID, IDComparisonType.Default);
                switch (change.ChangeType)
                {
                    case FileSystemNodeChangeType.Added:
                        if (change.Node != null)
                            addedNodes[key] = change.Node;
                        break;

                    // A removal cancels any earlier add, change or rename of the same key in this
                    // batch. The key is not taken out of removedKeys by a later add, so Removed
                    // then Added replaces the item.
                    case FileSystemNodeChangeType.Removed:
                        removedKeys.Add(key);
                        addedNodes.Remove(key);
                        changedNodes.Remove(key);
                        renamedNodes.Remove(key);
                        break;

                    // Renames chain through the batch. For a rename from a to b, then from b to c,
                    // the first sets renamedNodes[b] = {OldKey = a}. The second finds b, removes
                    // it and stores renamedNodes[c] with OldKey still a, so the list item found
                    // under a gets the final data once.
                    case FileSystemNodeChangeType.Renamed:
                        {
                            string oldKey = provider.GetNodeIDComparisonKey(change.OldFileNodeID, IDComparisonType.Default);
                            PendingRename rename;
                            if (renamedNodes.TryGetValue(oldKey, out rename))
                                renamedNodes.Remove(oldKey);
                            else
                                rename = new PendingRename { OldKey = oldKey };
                            rename.Node = change.Node;
                            renamedNodes[key] = rename;

                            // An add or change that is still pending under the old key moves to
                            // the new key, so it is applied to the renamed item.
                            FileSystemNode movedNode;
                            if (addedNodes.TryGetValue(oldKey, out movedNode))
                            {
                                addedNodes.Remove(oldKey);
                                addedNodes[key] = movedNode;
                            }
                            else if (changedNodes.TryGetValue(oldKey, out movedNode))
                            {
                                changedNodes.Remove(oldKey);
                                changedNodes[key] = movedNode;
                            }
                        }
                        break;

                    case FileSystemNodeChangeType.Changed:
                        if (change.Node != null)
                        {
                            FileSystemNode addedNode;
                            // A change to a node added in the same batch is merged into the node
                            // that will be added, rather than edited as a separate existing item.
                            if (addedNodes.TryGetValue(key, out addedNode))
                                PopulateViewNode(addedNode, change.Node, false, ChangeKind.Changed);
                            else
                                changedNodes[key] = change.Node;
                        }
                        break;
                }
            }

            // Every edit below happens between BeginUpdate and EndUpdate on the notifier.
            notifier.BeginUpdate();

            // Focus is recorded before items are removed, because removing a focused item can move
            // keyboard focus out of the list.
            bool hadFocus = GetFileList().GetControl().IsKeyboardFocusWithin;
            if (removedKeys.Count > 0)
            {
                IFileSystemNode[] removedNodes = ((IEnumerable<IFileSystemNode>)clipboardItems.UnderlyingItems)
                    .Where(node => removedKeys.Contains(provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default)))
                    .ToArray();

                SelectionSnapshot selection = null;
                // A substitute selection is computed only when every selected item is being
                // removed. It has to be computed before removal, while the removed nodes are still
                // present to find their neighbours.
                if (GetFileList().GetSelectedItems().Count <= removedNodes.Length
                    && GetFileList().GetSelectedItems().Cast<IFileSystemNode>().All(node => removedKeys.Contains(provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default))))
                {
                    selection = GetAdjacentSelectionInfo((System.Collections.IEnumerable)removedNodes);
                }

                foreach (IFileSystemNode node in removedNodes)
                {
                    clipboardItems.Remove(node);
                    // Clears the remembered focused ID if it points at a removed node, so it never
                    // refers to an item that no longer exists.
                    if (string.CompareOrdinal(focusedNodeId, node.ID) == 0)
                        focusedNodeId = null;
                }

                // Only for a DataGrid view are the visible cells' selection states synced after
                // removal.
                if (GetFileList().GetControl() is System.Windows.Controls.DataGrid)
                    DataGridUtilities.SyncVisibleCellsSelectionState((System.Windows.Controls.DataGrid)GetFileList().GetControl());

                if (selection != null)
                    RestoreSelection(selection);
            }

            HashSet<IFileSystemNode> updatedNodes = new HashSet<IFileSystemNode>();
            if (addedNodes.Count > 0)
            {
                foreach (KeyValuePair<string, FileSystemNode> entry in addedNodes)
                {
                    // An item is added only if no FileSystemNode with the same key is already
                    // listed, so a duplicate Added event does not create a second row.
                    IFileSystemNode existing = ((IEnumerable<IFileSystemNode>)clipboardItems.UnderlyingItems)
                        .SingleOrDefault(node => provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default) == entry.Key);
                    if (!(existing is FileSystemNode))
                    {
                        clipboardItems.AddNewItem(entry.Value);
                        clipboardItems.CommitNew();
                        updatedNodes.Add(entry.Value);
                    }
                }
            }

            bool selectionChanged = false;
            if (renamedNodes.Count > 0)
            {
                foreach (KeyValuePair<string, PendingRename> entry in renamedNodes)
                {
                    FileSystemNode item = ((IEnumerable<IFileSystemNode>)clipboardItems.UnderlyingItems)
                        .SingleOrDefault(node => provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default) == entry.Value.OldKey) as FileSystemNode;
                    if (item == null)
                        continue;

                    // If a renamed item was selected, any pending selection by ID is dropped,
                    // since it would refer to the old ID. SelectionChanged is raised once at the
                    // end, however many selected items changed.
                    if (!selectionChanged && GetFileList().GetSelectedItems().Cast<IFileSystemNode>()
                        .Any(node => provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default) == entry.Value.OldKey))
                    {
                        pendingSelection = null;
                        selectionChanged = true;
                    }

                    // The existing item object is updated in place and committed through EditItem
                    // and CommitEdit, so it keeps its place in the collection.
                    PopulateViewNode(item, entry.Value.Node, false, ChangeKind.Renamed);
                    clipboardItems.EditItem(item);
                    clipboardItems.CommitEdit();
                    updatedNodes.Add(item);
                }
            }

            if (changedNodes.Count > 0)
            {
                foreach (KeyValuePair<string, FileSystemNode> entry in changedNodes)
                {
                    FileSystemNode item = ((IEnumerable<IFileSystemNode>)clipboardItems.UnderlyingItems)
                        .SingleOrDefault(node => provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default) == entry.Key) as FileSystemNode;
                    if (item == null)
                        continue;

                    if (!selectionChanged && GetFileList().GetSelectedItems().Cast<IFileSystemNode>()
                        .Any(node => provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Default) == entry.Key))
                    {
                        selectionChanged = true;
                    }

                    // Changed items are refreshed in place but, unlike added and renamed items,
                    // are not passed to the state refresh and image load below.
                    PopulateViewNode(item, entry.Value, false, ChangeKind.Changed);
                    clipboardItems.EditItem(item);
                    clipboardItems.CommitEdit();
                }
            }

            // Returns keyboard focus to the items panel only if the list had it before the batch
            // began.
            if (hadFocus)
                FocusItemsPanel(false);

            // Only added and renamed items get their states refreshed and their images queued for
            // loading.
            RefreshNodeStates(updatedNodes);
            QueueNodeImageLoad(updatedNodes);

            if (selectionChanged)
                RaiseSelectionChanged(EventArgs.Empty);

            notifier.EndUpdate();
        }

        /// <summary>
        /// Handler for provider node change events. Added, Removed, Renamed and Changed events for
        /// the current location are queued to the background worker. ContainerContentsChanged is
        /// handled synchronously on the UI thread.
        /// </summary>
        private void GetNodeForChange(object sender, FileSystemNodeChangedEventArgs e)
        {
            IFileSystemProvider provider = FileSystemProvider;
            if (provider == null)
                return;

            // OnLocalFileChanged gets the first chance at an Added event; when it returns true,
            // the event is not queued.
            if (e.ChangeType == FileSystemNodeChangeType.Added && OnLocalFileChanged(e))
                return;

            FileSystemNodeChangeType changeType = e.ChangeType;
            if (changeType == FileSystemNodeChangeType.Added || changeType == FileSystemNodeChangeType.Removed
                || changeType == FileSystemNodeChangeType.Renamed || changeType == FileSystemNodeChangeType.Changed)
            {
                // Cheap filtering on the raising thread keeps unrelated events out of the worker
                // queue.
                if (((ISolutionItem)e.Project).ID != ((ISolutionItem)provider.Project).ID)
                    return;
                if (!FileSystemProviderExtensions.CompareNodesByID(provider, provider.GetParentNodeID(e.FileNodeID), CurrentLocationID, IDComparisonType.Default))
                    return;

                // Only IDs and the change type are copied into the change object here;
                // CaptureSelection loads the node data later on the worker.
                PendingNodeChange change = new PendingNodeChange();
                change.ProjectID = ((ISolutionItem)e.Project).ID;
                change.FileNodeID = e.FileNodeID;
                change.ChangeType = e.ChangeType;
                if (e.ChangeType == FileSystemNodeChangeType.Renamed)
                    change.OldFileNodeID = e.OldFileNodeID;

                // Changes are queued in arrival order, so the order within a batch matches the
                // order of events.
                workerLazy.Value.EnqueueAction(() => CaptureSelection(change));
            }

            if (e.ChangeType == FileSystemNodeChangeType.ContainerContentsChanged)
            {
                // Here the project is compared by reference, not by solution item ID as above.
                if (e.Project != provider.Project)
                    return;

                // Dispatcher.Invoke blocks the raising thread until the UI thread has handled the
                // event.
                this.Dispatcher.Invoke(new Action<FileSystemNodeChangedEventArgs>(args => OnLocalFileChanged(args)), e);
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Creates the list control for the current view mode the first time it is needed, so
        /// callers never get a null list.
        /// </summary>
        private IFileListView GetFileList()
        {
            if (fileList == null)
                SetView(CreateViewFor(GetViewMode()));
            return fileList;
        }
        #endregion
    }
}
