/*
 * Loads the children of the current location on a background STA thread and shows them in the file
 * list once they arrive on the UI thread. RefreshItems turns suppression on, drops queued changes
 * and starts LoadItemsWorker with a LoadRequest. The worker asks either FileSystemProvider or the
 * alternative data provider for nodes, then blocks on Dispatcher.Invoke until ApplyLoadedItems has
 * run. ApplyLoadedItems builds a filtered, sorted view, applies a selection, updates breadcrumbs
 * and hint panels, and ends suppression. The rest handles mouse focus and selection, opening
 * items, building and placing the context menu, and lock-free subscription to ItemsLoadingStarted.
 */
namespace Dialogs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
    using JalvaDor.Contracts.Files.FileSystem.Provider;
    using JalvaDor.Contracts.Files.FileSystem.UI;
    using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
    using JalvaDor.Contracts.Operations;
    using JalvaDor.Contracts.Shell.Clipboard;
    using JalvaDor.Contracts.Shell.Menu;
    using JalvaDor.Framework;
    using JalvaDor.UI.Windows.Presentation.Controls;
    using JalvaDor.UI.Windows.Presentation.Input;
    using JalvaDor.UI.Windows.Presentation.Utilities;
    using JalvaDor.Windows.Contracts.UI.Files;
    using JalvaDor.Windows.Contracts.UI.Input;

    partial class FileSystemView
    {
        /// <summary>
        /// Runs when the idle interval set in RefreshItems passes before ApplyLoadedItems stops the
        /// timer. Stopping it first makes it fire only once, and the empty state is skipped while
        /// the search panel is visible.
        /// </summary>
        private void OnLoadTimerTick(object sender, EventArgs e)
        {
            idleTimer.Stop();

            if (searchPanel.Visibility != System.Windows.Visibility.Visible)
                ShowEmptyState();
        }

        private void ShowEmptyState()
        {
            // Dispatcher.Invoke runs DisplayEmptyState synchronously on the UI thread, so callers
            // can use this from the timer tick or from UI handlers alike.
            Dispatcher.Invoke((Action)DisplayEmptyState);
        }

        /// <summary>
        /// Picks one of two resource strings, depending on whether a search filter is active.
        /// </summary>
        private string GetEmptyStateMessage() =>
            (GetSearchFilter() == null) ? ResourceStrings.GetString(1711087730) : ResourceStrings.GetString(1711087621);

        private void RefreshItems()
        {
            var locationID = CurrentLocationID;
            if (String.IsNullOrEmpty(locationID))
                return;

            // A load still in progress keeps suppression on, so a repeated refresh is dropped
            // unless a navigation or busy state lets it through.
            if (IsSuppressed() && !isNavigating && !isBusy)
                return;

            // With no provider, the view collection, the list source and the breadcrumb path are
            // cleared, and no worker is started.
            if (FileSystemProvider == null) 
            {
                clipboardItems = null;
                GetFileList().SetItemsSource(null);
                Breadcrumbs.Path = null;
                return;
            }

            dragStartPoint = null;
            
            // wasSuppressed records whether another load was already running before this one.
            // SetSuppressed(true) stays in force until ApplyLoadedItems clears it.
            bool wasSuppressed = IsSuppressed();
            SetSuppressed(true);
            currentPath = locationID;
            // A full reload replaces the listing, so any queued change notifications are
            // discarded. The lock matches other users of pendingChanges.
            changeTimer.Stop();

            lock (pendingChanges) 
                pendingChanges.Clear();

            // On a fresh load, an already empty list shows the empty state at once. Otherwise the
            // old items stay visible, and idleTimer shows the empty state after 3000 ms (1000 ms
            // while searching) unless the load finishes first. If a load was already running, only
            // the loading indicator is queued.
            if (!wasSuppressed) 
            {
                if (GetFileList().GetItemsControl().Items.Count == 0)
                    ShowEmptyState();
                else 
                {
                    idleTimer.Interval = (GetSearchFilter() == null) 
                        ? TimeSpan.FromMilliseconds(3000)
                        : TimeSpan.FromMilliseconds(1000);
                    idleTimer.Start();
                }
            }
            else
                Dispatcher.BeginInvoke((Action)ShowLoadingIndicator);

            // Apartment state can only be set before Start, so it is set to STA here. IsBackground
            // keeps the worker from holding the process open.
            Thread worker = new Thread(LoadItemsWorker) 
            {
                IsBackground = true
            };
            worker.SetApartmentState(ApartmentState.STA);
            Thread thread = worker;

            LoadRequest request = new LoadRequest();
            request.SetLocationID(locationID);
            request.SetViewMode(GetViewMode());

            thread.Start(request);

            // refreshThread points at the newest worker. The worker's finally block clears it only
            // while it still points at that worker, so a newer worker's reference survives.
            refreshThread = worker;
        }

        /// <summary>
        /// Setting a different provider passes it to fileList when one exists and recomputes
        /// breadcrumb visibility. Assigning the same value does nothing, and no reload is started
        /// here.
        /// </summary>
        public IFileSystemUIDataProvider AlternativeDataProvider 
        {
            get { return dataProvider; }
            set 
            {
                if (dataProvider == value)
                    return;

                dataProvider = value;
                if (fileList != null)
                    fileList.SetUIDataProvider(value);

                UpdateCurrentLocationVisibility();
            }
        }

        /// <summary>
        /// Breadcrumbs are shown when there is no alternative provider, or when that provider asks
        /// for the current location.
        /// </summary>
        private bool ShouldShowCurrentLocation() =>
            dataProvider == null || dataProvider.NeedToDisplayCurrentLocation;

        private void UpdateCurrentLocationVisibility()
        {
            Breadcrumbs.Visibility = ShouldShowCurrentLocation() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// anchorNode is reset on every load, and search mode never gets a parent entry. Otherwise,
        /// when the provider reports a parent ID, a synthetic container node is appended with a
        /// resource-string name and the parent-folder icon. A null parent ID adds nothing.
        /// </summary>
        private void AddParentNodeReference(IList<IFileSystemNode> nodes, string locationID)
        {
            anchorNode = null;

            if (GetSearchFilter() != null) 
                return;

            var parentID = FileSystemProvider.GetParentNodeID(locationID);
            if (parentID != null) 
            {
                anchorNode = new FileSystemNode 
                {
                    ID = parentID,
                    Name = ResourceStrings.GetString(1711088533),
                    NodeType = FileSystemNodeType.Container,
                    FileTypeSmallImage = imageSourceFactory.GetImageSource(Icons.GetParentFolderImage())
                };
                nodes.Add(anchorNode);
            }
        }

        /// <summary>
        /// Turns ChangeKind flags into the properties to request. Each flag is tested by full-mask
        /// equality, so a composite flag counts only when all of its bits are set. For example,
        /// ForListingPurposes|ForDetailsPurpose gives Name|Path|Type|LastModificationTimeUtc|Size.
        /// The image flag adds whatever the GetNodeProperties(true, viewMode) overload returns.
        /// </summary>
        private FileSystemNodeProperties GetNodeProperties(FileSystemViewMode viewMode, ChangeKind kind)
        {
            var properties = FileSystemNodeProperties.None;

            if ((kind & ChangeKind.ForListingPurposes) == ChangeKind.ForListingPurposes)
                properties |= FileSystemNodeProperties.Name | FileSystemNodeProperties.Path;
            if ((kind & ChangeKind.ForDetailsPurpose) == ChangeKind.ForDetailsPurpose)
                properties |= FileSystemNodeProperties.Type | FileSystemNodeProperties.LastModificationTimeUtc | FileSystemNodeProperties.Size;
            if ((kind & ChangeKind.ForFileTypeImages) == ChangeKind.ForFileTypeImages)
                properties |= GetNodeProperties(true, viewMode);

            return properties;
        }

        /// <summary>
        /// Each accessor reads the delegate, builds the combined or reduced delegate, and swaps it
        /// in with CompareExchange. If another thread changed changeHandler in the meantime, the
        /// returned value differs from expected and the loop retries with it, so no subscription is
        /// lost.
        /// </summary>
        public event EventHandler ItemsLoadingStarted 
        {
            add 
            {
                EventHandler current = changeHandler;
                EventHandler expected = default(EventHandler);
                do 
                {
                    expected = current;
                    EventHandler combined = (EventHandler) Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref changeHandler, combined, expected);
                } while (current != expected);
            }
            remove 
            {
                EventHandler current = changeHandler;
                EventHandler expected = default(EventHandler);
                do 
                {
                    expected = current;
                    EventHandler remaining = (EventHandler) Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref changeHandler, remaining, expected);
                } while (current != expected);
            }
        }

        private void LoadItemsWorker(object state)
        {
            var request = (LoadRequest) state;

            // The delegate is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call. Handlers run on this worker thread, not the UI thread.
            var handler = changeHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);

            try 
            {
                IList<IFileSystemNode> items;

                // The provider is read once, so the whole load uses a single path even if the
                // property changes during the load.
                var provider = AlternativeDataProvider;

                var properties = GetNodeProperties(request.GetViewMode(), ChangeKind.ForListingPurposes | ChangeKind.ForDetailsPurpose | ChangeKind.ForFileTypeImages);

                if (provider == null) 
                {
                    var retrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly;
                    var searchFilter = GetSearchFilter();

                    // A search asks for a flat listing instead of direct children only, and adds
                    // Annotations, which the highlighted view nodes use.
                    if (searchFilter != null) 
                    {
                        properties |= FileSystemNodeProperties.Annotations;
                        retrievalMode = FileSystemChildNodeRetrievalMode.FlatListing;
                    }

                    // ToList materializes the provider's result, so its Count can size the list
                    // with one extra slot for the parent entry.
                    var childNodes = FileSystemProvider.GetChildNodes(
                        request.GetLocationID(),
                        new FileSystemChildNodeRetrievalOptions { RetrievalMode = retrievalMode },
                        properties
                    ).ToList();

                    var loadedNodes = new List<IFileSystemNode>(childNodes.Count + 1);
                    // Adding the parent entry before the children makes it the first item of the
                    // default listing.
                    AddParentNodeReference(loadedNodes, request.GetLocationID());

                    IEnumerable<FileSystemNode> viewNodes;
                    if (searchFilter != null) 
                    {
                        // Only nodes returned by MatchNodesByKeywords are kept. The query is lazy
                        // and is enumerated by AddRange, still on the worker thread.
                        viewNodes = from match in MatchNodesByKeywords(childNodes, searchFilter)
                                select CreateHighlightedViewNode(match); // name highlighting
                    }
                    else
                        viewNodes = from node in childNodes select CreateViewNode(node);

                    loadedNodes.AddRange(viewNodes);

                    items = loadedNodes;
                }
                else
                {
                    // Nodes from an alternative provider are wrapped in view nodes. Its parent
                    // entry, when requested, is appended after them rather than placed first.
                    items = provider.LoadFiles(request.GetLocationID(), properties);
                    items = (from node in items select (IFileSystemNode) CreateAlternativeViewNode(node)).ToList();

                    if (provider.NeedToDisplayParentItemReference)
                        AddParentNodeReference(items, request.GetLocationID());
                }

                // Invoke blocks the worker until ApplyLoadedItems has finished on the UI thread,
                // which is needed because the list is replaced there.
                Dispatcher.Invoke((Action<IList<IFileSystemNode>, LoadRequest>)ApplyLoadedItems, items, request);
            }
            catch (ThreadAbortException) 
            {
            }
            catch (Exception ex) 
            {
                // An aborted worker is caught separately above and reports nothing. Any other
                // failure is passed to a LoadFailureHandler, which runs on the UI thread.
                // Suppression is not cleared on this path.
                var failureHandler = new LoadFailureHandler();
                failureHandler.Owner = this;
                failureHandler.Exception = ex;
                Dispatcher.Invoke(new Action(failureHandler.Handle));
            }
            finally 
            {
                // Clears refreshThread only when it still refers to this thread.
                Interlocked.CompareExchange(ref refreshThread, null, Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Copies into target only the field groups selected by kind, and returns the same target.
        /// Listing copies ID, Name and Path. Details copies the time, Size and NodeType.
        /// Annotations are merged into the existing ones rather than replaced, and a null image
        /// stays null.
        /// </summary>
        private FileSystemNode PopulateViewNode(FileSystemNode target, IFileSystemNode source, bool mergeAnnotations, ChangeKind kind)
        {
            if ((kind & ChangeKind.ForListingPurposes) == ChangeKind.ForListingPurposes) 
            {
                target.ID = source.ID;
                target.Name = source.Name;
                target.Path = source.Path;
            }
            if ((kind & ChangeKind.ForDetailsPurpose) == ChangeKind.ForDetailsPurpose) 
            {
                target.LastModificationTimeUtc = source.LastModificationTimeUtc;
                target.Size = source.Size;
                target.NodeType = source.NodeType;
            }
            if ((kind & ChangeKind.ForFileTypeImages) == ChangeKind.ForFileTypeImages) 
            {
                object image = GetNodeImage(source, true, GetViewMode());
                // To save time we do not create and construct full-fledged ImageSource 
                // objects as some of them may not appear on the screen. 
                // So we simply remember image path/filename for later image loading.
                // Do not do that when using an alternative provider since it is likely
                // to have its own custom ImageSource-like classes.
                if (!(source is FileSystemNode))
                    image = (image != null) ? imageSourceFactory.GetImageSource(image) : null;

                SetNodeImages(target, image, true, GetViewMode());
            }
            if (mergeAnnotations && source.Annotations != null) 
            {
                target.Annotations.MergeWith(source.Annotations);
            }
            return target;
        }

        /// <summary>
        /// Returns early while a snapshot is already held, so an earlier one is not overwritten.
        /// With nothing selected, it only clears focusedNodeId when resetFocus is set. Otherwise it
        /// records the selected IDs, the parent of the first one, and the list index of the first
        /// selected item, then passes them to UpdateFilter.
        /// </summary>
        private void SaveSelectionState(bool resetFocus)
        {
            if (lastSelection != null)
                return;

            if (GetFileList().GetSelectedItems().Count <= 0) 
            {
                if (resetFocus) 
                    focusedNodeId = null;

                return;
            }

            string parentID = null;
            var selectedIDs = GetFileList().GetSelectedItems().Cast<IFileSystemNode>().Select(node => node.ID).ToArray();

            if (selectedIDs.Length > 0) 
            {
                // The parent is taken from the first selected ID only.
                parentID = FileSystemProvider.GetParentNodeID(selectedIDs[0]);
            }

            UpdateFilter(
                new SelectionSnapshot
                {
                    SelectedIDs = selectedIDs,
                    ParentID = parentID,
                    StartIndex = GetFileList().GetItemsControl().Items.IndexOf(GetFileList().GetSelectedItems()[0]),
                    ResetFocus = resetFocus
                }
            );
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke from the worker. Stopping idleTimer
        /// cancels the delayed empty state.
        /// </summary>
        private void ApplyLoadedItems(IList<IFileSystemNode> nodes, LoadRequest request)
        {
            if (idleTimer.IsEnabled)
                idleTimer.Stop();

            if (ShouldShowCurrentLocation()) 
            {
                // currentPath still holds the location set by RefreshItems. It is set to null
                // further down, so this must run first.
                Breadcrumbs.Path = FileSystemProvider.GetNodeByID(currentPath, FileSystemNodeProperties.Path).Path;
            }

            searchPanel.Visibility = Visibility.Collapsed;
            statusTextBlock.Visibility = Visibility.Collapsed;

            clipboardItems = CreateFilteredView(new ObservableCollection<IFileSystemNode>(nodes));

            if (GetViewMode() != request.GetViewMode())
                GetAdjacentSelectionInfo(null);

            // Search results are always shown in Details mode; otherwise the configured ViewMode
            // is used.
            ApplyViewMode(GetSearchFilter() != null ? FileSystemViewMode.Details : ViewMode);

            // The selection is saved while the old items are still the list source, because
            // SaveSelectionState reads the current selection and its index. A search also resets
            // the focused node.
            SaveSelectionState(GetSearchFilter() != null);

            GetFileList().SetItemsSource(clipboardItems);

            // ClearItems applies a selection to the new items. UpdateItemLayout makes sure
            // containers exist before FocusItemsPanel, and SetSuppressed(false) ends the
            // suppression begun in RefreshItems.
            ResetNodeIDCache();
            ClearItems();
            UpdateItemLayout();
            FocusItemsPanel(false);
            SetSuppressed(false);

            currentPath = null;

            UpdateCreateDirectoryPrompt();
            UpdateEmptyFolderHint();
            QueueNodeImageLoad(null);

            notifier.RaiseIdle();
        }

        /// <summary>
        /// Wraps the nodes in a ClipboardItemList, with IsSelectionStale as its filter and a
        /// FileNodeComparer keyed by workQueue as its custom sort.
        /// </summary>
        private ClipboardItemList CreateFilteredView(ObservableCollection<IFileSystemNode> nodes)
        {
            var view = new ClipboardItemList(this, nodes, workQueue)
            {
                Filter = IsSelectionStale
            };

            var comparer = new FileNodeComparer();
            comparer.SetSortKey(workQueue);
            view.CustomSort = comparer;

            return view;
        }

        /// <summary>
        /// Forces a layout pass only while the generator has not yet started, so item containers
        /// exist for the focus and selection steps that follow.
        /// </summary>
        private void UpdateItemLayout()
        {
            var generator = GetFileList().GetItemsControl().ItemContainerGenerator;
            if (generator != null && generator.Status == GeneratorStatus.NotStarted)
                GetFileList().GetItemsControl().UpdateLayout();
        }

        /// <summary>
        /// Shows the location panel only when both providers are set, the listing is empty,
        /// directory creation is allowed and the current location is the provider's root. Both
        /// messages use the lowercased child container term.
        /// </summary>
        private void UpdateCreateDirectoryPrompt()
        {
            if (activeProvider == null || contextInfoProvider == null)
                return;

            if (clipboardItems == null || clipboardItems.Count > 0)
                return;

            if (!CanCreateDirectory || !activeProvider.CompareNodesByID(CurrentLocationID, activeProvider.RootNodeID))
                return;

            var containerTerm = contextInfoProvider.GetChildContainerTerm(CurrentLocationID, TermCompositionFlags.None);
            locationLabel.Text = String.Format(ResourceStrings.GetString(1711087638), containerTerm.ToLower());

            var plainContainerTerm = contextInfoProvider.GetChildContainerTerm(CurrentLocationID, TermCompositionFlags.None);
            locationRun.Text = String.Format(ResourceStrings.GetString(1711087664), plainContainerTerm.ToLower());

            locationPanel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows the title text block only for a search that returned no items.
        /// </summary>
        private void UpdateEmptyFolderHint()
        {
            if (GetSearchFilter() == null)
                return;

            if (clipboardItems == null || clipboardItems.Count > 0)
                return;

            titleTextBlock.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// lastSelection is taken and cleared, so a snapshot is applied at most once. Precedence: a
        /// restored snapshot; then, if the focused node still belongs to the current location, no
        /// selection is added; otherwise the first item is selected, which in the default listing
        /// is the parent entry.
        /// </summary>
        private void ClearItems()
        {
            var snapshot = lastSelection;
            lastSelection = null;

            if (GetFileList().GetItemsControl().Items.Count <= 0)
                return;

            // Begin and End bracket the selection changes, and the finally block makes sure End
            // runs even when restoring throws.
            GetFileList().BeginSelectionUpdate();

            try 
            {
                GetFileList().GetSelectedItems().Clear();

                var restored = false;
                if (snapshot != null)
                    restored = RestoreSelection(snapshot);

                var hasFocusedNode = !String.IsNullOrEmpty(focusedNodeId);
                if (hasFocusedNode) 
                {
                    var parentID = FileSystemProvider.GetParentNodeID(focusedNodeId);
                    if (!FileSystemProvider.CompareNodesByID(parentID, CurrentLocationID))
                        hasFocusedNode = false;
                }

                if (!restored && !hasFocusedNode) 
                {
                    GetFileList().GetSelectedItems().Add(GetFileList().GetItemsControl().Items[0]);
                }
            }
            finally 
            {
                GetFileList().EndSelectionUpdate();
            }
        }

        /// <summary>
        /// Tries the exact IDs, then the alternate IDs, then falls back to a positional range. The
        /// range is used only when the snapshot's parent matches the current location, or when no
        /// parent was recorded.
        /// </summary>
        private bool RestoreSelection(SelectionSnapshot snapshot)
        {
            if (snapshot == null)
                return false;

            if (snapshot.SelectedIDs != null && SelectNodesByIDs(snapshot.SelectedIDs))
                return true;
            if (snapshot.AlternateIDs != null && SelectNodesByIDs(snapshot.AlternateIDs))
                return true;

            var sameLocation = true;
            if (snapshot.ParentID != null)
                sameLocation = FileSystemProvider.CompareNodesByID(snapshot.ParentID, CurrentLocationID);

            if (!sameLocation)
                return false;

            var startIndex = snapshot.StartIndex;
            var count = snapshot.Count;

            if (startIndex >= 0 && count >= 0) 
            {
                // Subtracting startIndex minus the last index leaves startIndex at the last index.
                // With 5 items, StartIndex 7 and Count 3, startIndex becomes 4, 4+3 exceeds 5 so
                // count becomes 1, and only item 4 is selected.
                if (startIndex > GetFileList().GetItemsControl().Items.Count - 1)
                    startIndex -= startIndex - (GetFileList().GetItemsControl().Items.Count - 1);

                if (startIndex + count > GetFileList().GetItemsControl().Items.Count)
                    count = GetFileList().GetItemsControl().Items.Count - startIndex;

                var selected = false;
                for (var index = 0; index < count; index++) 
                {
                    GetFileList().GetSelectedItems().Add(GetFileList().GetItemsControl().Items[startIndex + index]);
                    selected = true;
                }

                return selected;
            }

            return false;
        }

        /// <summary>
        /// Compares the provider's normalized comparison keys through an ordinal HashSet, so IDs
        /// that normalize to the same key match. Every matching item is added, and duplicate input
        /// IDs collapse.
        /// </summary>
        private bool SelectNodesByIDs(string[] nodeIDs)
        {
            if (nodeIDs == null || nodeIDs.Length == 0)
                return false;

            var keys = new HashSet<string>(from itemID in nodeIDs
                        select FileSystemProvider.GetNodeIDComparisonKey(itemID, IDComparisonType.Normalized),
                    StringComparer.Ordinal);

            var selected = false;
            foreach (var node in GetFileList().GetItemsControl().Items.Cast<IFileSystemNode>()) 
            {
                var key = FileSystemProvider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Normalized);
                if (keys.Contains(key)) 
                {
                    GetFileList().GetSelectedItems().Add(node);
                    selected = true;
                }
            }

            return selected;
        }

        /// <summary>
        /// The node type is queried again from the provider instead of read from the cached node.
        /// The view only navigates when the File bit is absent.
        /// </summary>
        private void NavigateToSelectedNode()
        {
            var node = GetFocusedItem() as IFileSystemNode;
            if (node == null)
                return;

            if ((FileSystemProvider.GetNodeByID(node.ID, FileSystemNodeProperties.Type).NodeType &
                        FileSystemNodeType.File) == 0) 
            {
                CurrentLocationID = node.ID;
            }
        }

        /// <summary>
        /// Ignored while layoutTimer runs, which OnSelectionChanged starts, so a click right after
        /// a selection change does not open anything. It opens the selection only when the press
        /// lands on an item.
        /// </summary>
        private void HandleMouseDownClearSelection(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (layoutTimer.IsEnabled)
                return;

            if (GetFileList().GetItemAt(e.GetPosition(GetFileList().GetItemsControl())) == null)
                return;

            dragStartPoint = null;
            OpenSelectedItem();
        }

        /// <summary>
        /// Resets isEditing, which OnPreviewMouseLeftButtonDown set. It refocuses the items panel
        /// after a release over empty space, unless the items control is already focused or
        /// isEditing was set.
        /// </summary>
        private void HandleMouseUpDeselect(object sender, MouseButtonEventArgs e)
        {
            var wasEditing = isEditing;
            isEditing = false;

            if (!GetFileList().GetItemsControl().IsFocused && !wasEditing &&
                GetFileList().GetItemAt(e.GetPosition(GetFileList().GetItemsControl())) == null) 
            {
                FocusItemsPanel(false);
            }
        }

        /// <summary>
        /// Acts only on clicks inside the presenter's render area. isPathEditing is set only for
        /// the duration of each Focus call, so handlers raised during that call can detect this
        /// path.
        /// </summary>
        private void HandleMouseButtonFocus(object sender, MouseButtonEventArgs e)
        {
            var presenter = GetFileList().GetItemsPresenter();

            if (presenter == null)
                return;

            if (!VisualTreeUtilities.DoesMouseHitRenderArea(presenter, e))
                return;

            if (GetFileList().GetItemAt(e.GetPosition(GetFileList().GetItemsControl())) != null) 
            {
                if (e.ChangedButton != MouseButton.Left) 
                {
                    isPathEditing = true;
                    GetFileList().GetItemsControl().Focus();
                    isPathEditing = false;
                }
                // On an item, only the middle button also focuses the items panel; on empty space,
                // every button except the right one does.
                if (e.ChangedButton == MouseButton.Middle)
                    FocusItemsPanel(false);
            }
            else 
            {
                if (!GetFileList().GetItemsControl().IsKeyboardFocusWithin) 
                {
                    isPathEditing = true;
                    GetFileList().GetItemsControl().Focus();
                    isPathEditing = false;
                }
                if (e.ChangedButton != MouseButton.Right)
                    FocusItemsPanel(false);
            }
        }

        /// <summary>
        /// Stops layoutTimer on its tick, so each start acts as a single delay.
        /// </summary>
        private void StopSelectionTimer(object sender, EventArgs e)
        {
            layoutTimer.Stop();
        }

        /// <summary>
        /// isSearching guards against reentry, so selection changes made by RaiseSelectionChanged
        /// handlers are ignored. While renaming, removed items lose and added items gain the
        /// inactive highlight. Clearing pendingSelection and selectedNodes forces them to be
        /// recomputed.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isSearching)
                return;

            isSearching = true;

            if (isRenaming)
                ApplyInactiveHighlight(e.RemovedItems.OfType<IFileSystemNode>(), false);

            pendingSelection = null;
            selectedNodes = null;

            RaiseSelectionChanged(EventArgs.Empty);

            if (isRenaming)
                ApplyInactiveHighlight(e.AddedItems.OfType<IFileSystemNode>(), true);

            isSearching = false;

            layoutTimer.Start();
        }

        /// <summary>
        /// Cancels removal of a selected node. The exception is the parent entry when it is the
        /// only selected item, which may be removed. A null node only clears the drag start.
        /// </summary>
        private void OnNodeRemoving(object sender, NavigationEventArgs e)
        {
            if (e.Node != null) 
            {
                if (e.Node != anchorNode || GetFileList().GetSelectedItems().Count > 1) 
                {
                    if (GetFileList().GetSelectedItems().Contains(e.Node)) 
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            dragStartPoint = null;
        }

        /// <summary>
        /// Shows the empty state at once, then starts a reload.
        /// </summary>
        private void OnRefreshRequested(object sender, RoutedEventArgs e)
        {
            ShowEmptyState();
            RefreshItems();
        }

        /// <summary>
        /// Returns false while suppressed and true when the placeholder item is present. Otherwise
        /// it needs a focused node that contextInfoProvider reports as openable.
        /// </summary>
        private bool CanOpenSelection()
        {
            if (IsSuppressed())
                return false;

            if (ContainsPlaceholderItem())
                return true;

            if (SelectedNodeIDs.Length > 0) 
            {
                IFileSystemNode node = GetFocusedItem() as IFileSystemNode;
                if (node == null)
                    return false;

                return contextInfoProvider.CanOpen(node.ID);
            }

            return false;
        }

        private bool HasSelection()
        {
            if (IsSuppressed())
                return false;

            return SelectedNodeIDs.Length > 0;
        }

        /// <summary>
        /// Standard groups are built only when there is no alternative provider or it asks for
        /// them. contextMenuGroup is added, after its checks are updated, only when the file list
        /// has no sortable columns. viewGroup is added for a single selection during a search.
        /// </summary>
        private MenuItemGroup[] BuildContextMenuGroups()
        {
            List<MenuItemGroup> groups;

            if (AlternativeDataProvider == null || AlternativeDataProvider.NeedToDisplayStandardContextMenuItems) 
            {
                openCommand.IsEnabled = CanCutToClipboard;
                openInNewWindowCommand.IsEnabled = CanCopyToClipboard;
                copyCommand.IsEnabled = CanPasteFromClipboard;
                deleteCommand.IsEnabled = CanRenameSelectedItem;
                renameCommand.IsEnabled = CanDeleteSelectedItems;
                openItemCommand.IsVisible = openItemCommand.IsEnabled = CanCreateDirectory;
                openItemCommand.Text = String.Format(ResourceStrings.GetString(1711087811),
                    contextInfoProvider.GetChildContainerTerm(CurrentLocationID, TermCompositionFlags.None));

                cutCommand.IsEnabled = CanOpenSelection();
                refreshCommand.IsEnabled = HasSelection();

                groups = new List<MenuItemGroup>(new[] { editGroup, newGroup, clipboardGroup, sortGroup });

                if (!GetFileList().HasSortableColumns()) 
                {
                    UpdateSortMenuChecks();
                    groups.Add(contextMenuGroup);
                }

                if (GetSearchFilter() != null && IsSingleNodeSelected()) 
                {
                    var nodeTerm = contextInfoProvider.GetFileSystemNodeTerm(CurrentNodeID).ToLower();
                    newFolderCommand.Text = ResourceStrings.GetString(1711087831) + nodeTerm + ResourceStrings.GetString(1711087843);
                    groups.Add(viewGroup);
                }
            }
            else
                groups = new List<MenuItemGroup>();

            MenuItemGroup[] extraGroups = null;

            try 
            {
                // Exceptions from the context menu service are discarded, so the menu still opens
                // with the standard groups.
                extraGroups = contextMenuService.GetContextMenuItemGroupsForNodes(this, SelectedNodeIDs);
            }
            catch { }

            if (extraGroups != null)
                groups.AddRange(extraGroups);

            return groups.ToArray();
        }

        /// <summary>
        /// Puts the parent entry's ID first when the placeholder item is present.
        /// </summary>
        private string[] GetSelectedNodeIDsWithParent()
        {
            var nodeIDs = new List<string>(SelectedNodeIDs);
            if (ContainsPlaceholderItem())
                nodeIDs.Insert(0, anchorNode.ID);

            return nodeIDs.ToArray();
        }

        /// <summary>
        /// The location comes from pendingLocation, not from CurrentLocationID.
        /// </summary>
        private FileSystemContextMenuCommandDataContext CreateContextMenuCommandContext() =>
            new FileSystemContextMenuCommandDataContext 
            {
                Project = FileSystemProvider.Project,
                ServiceName = FileSystemProvider.ServiceName,
                FileNodeIDs = GetSelectedNodeIDsWithParent(),
                CurrentLocationID = pendingLocation
            };

        /// <summary>
        /// Shows nothing when there are no groups. For keyboard invocation, the menu is placed at
        /// the list's item target or, failing that, below the items control's top-left corner.
        /// </summary>
        private void ShowContextMenu(bool atMousePosition)
        {
            var groups = BuildContextMenuGroups();
            if (groups.Length == 0)
                return;

            var menu = contextMenuHost.Value.MakeContextMenu(groups, CreateContextMenuCommandContext());

            if (!atMousePosition) 
            {
                UIElement uIElement;
                PlacementMode placementMode;

                GetFileList().GetItemPlacementTarget(out uIElement, out placementMode);

                if (uIElement != null) 
                {
                    menu.PlacementTarget = uIElement;
                    menu.Placement = placementMode;
                }
                else 
                {
                    menu.PlacementTarget = this;
                    menu.PlacementRectangle = new Rect(
                        GetFileList().GetItemsControl().TranslatePoint(new Point(), this), new Size());
                    menu.Placement = PlacementMode.Bottom;
                }
            }

            if (menu.PlacementTarget == null)
                menu.PlacementTarget = this;

            menu.Closed += OnContextMenuClosed;

            var nodes = GetFileList().GetSelectedItems().Cast<IFileSystemNode>().ToArray();
            // The selected nodes are stored in Tag, so the Closed handler resets exactly these
            // nodes even if the selection changes.
            menu.Tag = nodes;

            SetNodesContextMenuState(nodes, true);

            menu.IsOpen = true;

            // Any earlier focus retainer is disposed, and a new one is taken only when the menu
            // actually opened.
            if (subscription != null) 
            {
                subscription.Dispose();
                subscription = null;
            }

            if (menu.IsOpen)
                subscription = FocusRetainer.RetainFocus(this);
        }

        /// <summary>
        /// Unsubscribes so each menu's handler runs once, reverses the context-menu state on the
        /// nodes stored in Tag, and releases the focus retainer.
        /// </summary>
        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            var menu = (ContextMenu) sender;

            menu.Closed -= OnContextMenuClosed;

            var nodes = (IFileSystemNode[]) menu.Tag;
            SetNodesContextMenuState(nodes, false);

            if (subscription != null) 
            {
                subscription.Dispose();
                subscription = null;
            }
        }

        /// <summary>
        /// Clears the drag start on every press. Inside the presenter, a press during isRefreshing
        /// is marked handled and swallowed, and while suppressed the base handler is skipped. A
        /// drag start is recorded only over an item.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            dragStartPoint = null;

            if (VisualTreeUtilities.DoesMouseHitRenderArea(GetFileList().GetItemsPresenter(), e)) 
            {
                if (isRefreshing) 
                {
                    e.Handled = true;
                    return;
                }

                isEditing = true;

                if (IsSuppressed())
                    return;

                if (GetFileList().GetItemAt(e.GetPosition(GetFileList().GetItemsControl())) != null)
                    dragStartPoint = e.GetPosition(GetFileList().GetItemsControl());
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Clears the drag start and isEditing on every release, and skips the base handler while
        /// suppressed.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            dragStartPoint = null;
            isEditing = false;

            if (IsSuppressed())
                return;

            base.OnPreviewMouseLeftButtonUp(e);
        }
    }
}
