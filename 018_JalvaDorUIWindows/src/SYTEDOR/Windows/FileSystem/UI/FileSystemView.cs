/*
 * Drives the file list's command states, breadcrumb bar, search filter, back/forward history and
 * background loading of node images. Breadcrumb and drag handlers turn a path or hovered
 * breadcrumb part into a container node ID, then either select an item in place or set
 * CurrentLocationID. Changing the location or the search filter first aborts and joins
 * refreshThread, and each filter change also updates changeEntries/historyIndex, which the
 * back/forward methods replay through ChangeLocation. Image loading shares nodeCache between the
 * UI thread and a single STA worker under a lock, with isFocusRestoring marking that a worker is
 * running, and pushes its results back through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Shell.Clipboard;
using JalvaDor.UI.Windows.Files.FileSystem;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Types;
using JalvaDor.UI.Windows.Utilities.Win32;
using JalvaDor.Windows.Contracts.UI.Files;
using JalvaDor.Windows.Contracts.UI.Input;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    internal sealed partial class FileSystemView :
        UserControl,
        IFileSystemUI,
        IClipboardSupportAgent,
        IFocusScope,
        IWindowsFileSystemUI
    {
        #region States

        /// <summary>
        /// Moving up is refused while suppressed or disabled, allowed whenever a search filter is
        /// active, and otherwise allowed unless there is no provider or the current location
        /// matches the root under normalized ID comparison.
        /// </summary>
        public bool CanNavigateToParent()
        {
            if (IsSuppressed() || isDisabled)
                return false;

            // An active search skips the root check, so moving up is offered even when the search
            // runs at the root.
            if (GetSearchFilter() != null)
                return true;

            var provider = FileSystemProvider;
            if (provider == null)
                return false;

            if (provider.CompareNodesByID(provider.RootNodeID, CurrentLocationID, IDComparisonType.Normalized))
                return false;

            return true;
        }

        /// <summary>
        /// Only suppression and the disabled flag matter here; no provider or location check is
        /// made.
        /// </summary>
        public bool CanRefresh
        {
            get
            {
                if (IsSuppressed() || isDisabled)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// True only with a clipboard agent, a non-empty selection and CanCopyNode passing for
        /// every selected ID.
        /// </summary>
        public bool CanCopySelectedItems
        {
            get
            {
                if (IsSuppressed() || clipboardItems == null || isDisabled)
                    return false;

                // Without this check All on an empty array would return true and enable copying of
                // nothing.
                if (SelectedNodeIDs.Length == 0)
                    return false;

                return SelectedNodeIDs.All(CanCopyNode);
            }
        }

        /// <summary>
        /// Folder upload is off during a search and needs the Container flag set in the child types
        /// the current location allows.
        /// </summary>
        public bool CanUploadFolder
        {
            get
            {
                if (IsSuppressed() || clipboardItems == null || isDisabled)
                    return false;

                if (GetSearchFilter() != null)
                    return false;

                // The mask test requires all Container bits; for example, allowed types of File
                // only give 0 after masking and disable the command.
                return contextInfoProvider != null &&
                    (contextInfoProvider.GetAllowedChildNodeTypes(CurrentLocationID) & FileSystemNodeType.Container) == FileSystemNodeType.Container;
            }
        }

        /// <summary>
        /// Same rules as CanUploadFolder, but it tests the File flag of the allowed child types.
        /// </summary>
        public bool CanUploadFile
        {
            get
            {
                if (IsSuppressed() || clipboardItems == null || isDisabled)
                    return false;

                if (GetSearchFilter() != null)
                    return false;

                return contextInfoProvider != null &&
                    (contextInfoProvider.GetAllowedChildNodeTypes(CurrentLocationID) & FileSystemNodeType.File) == FileSystemNodeType.File;
            }
        }

        /// <summary>
        /// Besides every selected node passing CanMoveNode, a move needs the current location to
        /// allow deleting its children, since items leave it.
        /// </summary>
        public bool CanMoveSelectedItems
        {
            get
            {
                if (IsSuppressed() || clipboardItems == null || isDisabled)
                    return false;

                if (SelectedNodeIDs.Length == 0)
                    return false;

                return SelectedNodeIDs.All(CanMoveNode) && contextInfoProvider.CanDeleteChildren(CurrentLocationID);
            }
        }

        #endregion

        #region DefaultLocationID

        /// <summary>
        /// Passes straight through to breadcrumbPath with no validation or normalization.
        /// </summary>
        public string DefaultLocationID
        {
            get => breadcrumbPath;
            set => breadcrumbPath = value;
        }

        #endregion

        #region Breadcrumbs

        private void OnPathFocusLost(object sender, RoutedEventArgs e)
        {
            SetInactiveHighlight(false);
        }

        /// <summary>
        /// isBreadcrumbVisible works as a re-entrancy guard. FocusItemsPanel can raise another
        /// focus change, and that nested call returns at once instead of recursing. Focus on the
        /// position combo box is pushed to the items panel only while no path is being edited.
        /// </summary>
        private void OnKeyboardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (isBreadcrumbVisible)
                return;

            isBreadcrumbVisible = true;

            if (GetFileList().PositionComboBox.IsFocused && !isPathEditing)
            {
                FocusItemsPanel(false);
            }

            isBreadcrumbVisible = false;
        }

        /// <summary>
        /// Mirrors whether keyboard focus is within the control into the inactive highlight.
        /// </summary>
        private void OnFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeInactiveHighlight((bool)e.NewValue);
        }

        /// <summary>
        /// Focus is redirected to the items panel when the cancellation would send it nowhere, came
        /// from the inactive state, or would land outside Breadcrumbs. Moves that stay inside the
        /// breadcrumbs are left alone. Marking the event handled keeps the breadcrumbs from
        /// applying their own NextFocus.
        /// </summary>
        private void OnBreadcrumbsCancelled(object sender, BreadcrumbsCancellationEventArgs e)
        {
            if ((e.NextFocus == null ||
                 e.State == BreadcrumbsControlState.Inactive ||
                 !Breadcrumbs.IsAncestorOf(e.NextFocus as DependencyObject)))
            {
                e.NextFocus = null;
                FocusItemsPanel(false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Resolves the request to a container node ID and navigates there. The header means the
        /// root, and a breadcrumb item or typed path is resolved from e.Path. Example: typing a
        /// file path whose parent is already the current location, with the file present in the
        /// combo box, only selects that item. If the parent is elsewhere, it navigates to the
        /// parent and passes the file ID along in pathText.
        /// </summary>
        private void OnPathRequested(object sender, BreadcrubmsPathRequestedEventArgs e)
        {
            //
            // Determine the raw path
            //

            var requestSource = e.RequestSource;

            string rawPath;
            string nodeID;
            string selectedItemID = null;

            switch (requestSource)
            {
                case BreadcrumbsPathControlType.Header:
                    nodeID = FileSystemProvider.RootNodeID;
                    break;

                case BreadcrumbsPathControlType.BreadcrumbItem:
                case BreadcrumbsPathControlType.PathEditor:

                    rawPath = e.Path;
                    if (requestSource == BreadcrumbsPathControlType.PathEditor)
                    {
                        // A failed normalization keeps the typed text unchanged, so ValidatePath
                        // below reports the problem instead of an exception escaping.
                        try
                        {
                            rawPath = FileSystemProvider.NormalizePath(rawPath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Only local providers try to read the path as an item inside a container;
                    // other providers treat it as a container path directly.
                    if (FileSystemProvider is ILocalFileSystemProvider)
                    {
                        //
                        // Try to interpret the raw path as the directory path.
                        //

                        string itemNodeID = null;

                        // Any lookup failure leaves itemNodeID null, which falls through to the
                        // plain container interpretation.
                        try
                        {
                            if (!String.IsNullOrEmpty(rawPath))
                            {
                                itemNodeID = FileSystemProvider.GetNodeIDFromPath(rawPath, FileSystemNodeType.All);
                            }
                        }
                        catch
                        {
                            // Do nothing.
                        }

                        if (!String.IsNullOrEmpty(itemNodeID) && FileSystemProvider.DoesNodeExist(itemNodeID))
                        {
                            string containerNodeID = FileSystemProvider.GetParentNodeID(itemNodeID);

                            if (containerNodeID != null)
                            {
                                // Selecting in place needs three things: the control is not
                                // suppressed, the item's parent is the current location, and the
                                // breadcrumb list already holds the item. Otherwise the code falls
                                // back to navigating.
                                if (!IsSuppressed() &&
                                    FileSystemProvider.CompareNodesByID(CurrentLocationID, containerNodeID, IDComparisonType.Normalized) &&
                                    TryFindBreadcrumbItem(itemNodeID, out var item))
                                {
                                    SelectItem(item.Node);
                                    return;
                                }

                                var container = FileSystemProvider.GetNodeByID(containerNodeID, FileSystemNodeProperties.Path);
                                // When the parent has no path, rawPath stays as typed and
                                // selectedItemID stays null, so the typed path itself must name a
                                // container.
                                if (container?.Path != null)
                                {
                                    selectedItemID = itemNodeID;
                                    rawPath = container.Path;
                                }
                            }
                        }
                    }

                    //
                    // Interpret the path as a container directory path.
                    //

                    var validationError = contextInfoProvider.ValidatePath(rawPath);

                    // A validation message stops the request before any navigation or thread abort
                    // happens.
                    if (!string.IsNullOrEmpty(validationError))
                    {
                        messageBoxService.Show(validationError, ResourceStrings.GetString(1711082723), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                        return;
                    }

                    nodeID = FileSystemProvider.GetNodeIDFromPath(rawPath, FileSystemNodeType.Container);
                    break;

                default:
                    return;
            }

            //
            // At this point we should have the container node ID available.
            //

            if (FileSystemProvider.CompareNodesByID(CurrentLocationID, nodeID, IDComparisonType.Normalized))
            {
                // Asking for the location already shown clears any active search instead of
                // navigating; SetSearchFilter does nothing if no filter is set.
                SetSearchFilter(null);
                return;
            }

            //
            // Actually navigate.
            //

            try
            {
                // A running refresh is aborted and awaited before the location changes, and
                // exceptions from Abort or Join are swallowed.
                Thread thread = refreshThread;
                if (thread != null)
                {
                    thread.Abort();
                    thread.Join();
                }
            }
            catch
            {
            }

            // isNavigating and pathText are set only for the duration of the CurrentLocationID
            // setter. The finally resets them even if the setter throws.
            isNavigating = true;
            pathText = selectedItemID;

            try
            {
                CurrentLocationID = nodeID;
            }
            finally
            {
                isNavigating = false;
                pathText = null;
            }
        }

        /// <summary>
        /// Drag data is built once when the drag enters. DragOver and Drop reuse it, and DragLeave
        /// or a drop without a target disposes it.
        /// </summary>
        private void OnDragEntered(object sender, BreadcrubmsDragEventArgs e)
        {
            dragData2 = BuildDragData(e.OriginalEventArgs);
        }

        /// <summary>
        /// A breadcrumb item with a path maps to its container ID and the header maps to the root.
        /// An item with an empty path, or any other part, yields null, which rejects the drop.
        /// </summary>
        private string GetDropTargetNodeID(BreadcrubmsDragEventArgs e)
        {
            switch (e.DropTargetType)
            {
                case BreadcrumbsPathControlType.BreadcrumbItem:
                    if (!String.IsNullOrEmpty(e.Path))
                        return FileSystemProvider.GetNodeIDFromPath(e.Path, FileSystemNodeType.Container);
                    break;

                case BreadcrumbsPathControlType.Header:
                    return FileSystemProvider.RootNodeID;
            }

            return null;
        }

        /// <summary>
        /// The effect starts as None and is marked handled, so each early return below leaves the
        /// drop refused.
        /// </summary>
        private void OnDragOver(object sender, BreadcrubmsDragEventArgs e)
        {
            e.OriginalEventArgs.Effects = DragDropEffects.None;
            e.OriginalEventArgs.Handled = true;

            bool needsRefresh = false;

            // breadcrumbStyle remembers the hovered part. The header image is redrawn only when
            // the pointer moves onto or off the header. Example: item to item causes no redraw,
            // item to header causes one.
            if (e.DropTargetType != breadcrumbStyle)
            {
                if ((e.DropTargetType == BreadcrumbsPathControlType.Header) ||
                    (breadcrumbStyle == BreadcrumbsPathControlType.Header))
                {
                    needsRefresh = true;
                }
            }

            breadcrumbStyle = e.DropTargetType;

            if (needsRefresh)
            {
                UpdateHeaderImage();
            }

            var dragState = dragData2;

            if (!HasDragPayload(dragState))
                return;

            string dropTarget = GetDropTargetNodeID(e);
            if (dropTarget == null)
                return;

            if (CanDropIntoNode(dropTarget, dragState.GetId(), dragState.GetText(), dragState.GetFiles()))
                return;

            e.OriginalEventArgs.Effects = GetDropEffect(dragState);
        }

        /// <summary>
        /// A target is resolved only when a payload exists. Without one the drag data is disposed
        /// and cleared; otherwise copy or move is chosen from the same GetDropEffect result that
        /// DragOver showed.
        /// </summary>
        private void OnDrop(object sender, BreadcrubmsDragEventArgs e)
        {
            var dragState = dragData2;

            string dropTarget = null;

            if (HasDragPayload(dragState))
            {
                dropTarget = GetDropTargetNodeID(e);
            }

            if (dropTarget == null)
            {
                dragData2?.Dispose();
                dragData2 = null;
                return;
            }

            // Clears the hovered part before the transfer starts.
            breadcrumbStyle = null;

            PerformBulkTransfer(
                dragState,
                dropTarget,
                FileSystemProvider.Project,
                FileSystemProvider.ServiceName,
                GetDropEffect(dragState) == DragDropEffects.Copy ?
                UniformBulkOperationType.Copy : UniformBulkOperationType.Move,
                true,
                false,
                e.OriginalEventArgs.Data);
        }

        /// <summary>
        /// Disposes the drag data built on enter and forgets the hovered part, so the next drag
        /// starts fresh.
        /// </summary>
        private void OnDragLeave(object sender, BreadcrubmsDragEventArgs e)
        {
            dragData2?.Dispose();
            dragData2 = null;
            breadcrumbStyle = null;
        }

        /// <summary>
        /// isLayoutPending records whether the pointer is over the breadcrumbs' path text box,
        /// found by name in the visual tree. The header image is refreshed only when that state
        /// flips while a search filter is active.
        /// </summary>
        private void OnMouseMoved(object sender, MouseEventArgs e)
        {
            if (!(e.OriginalSource is DependencyObject element))
                return;

            bool isMouseOverTextPathBox;

            Visual textBox = VisualTreeUtilities.GetVisualChild(Breadcrumbs, ResourceStrings.GetString(1711089491)) as Visual;
            if ((textBox != null) && (textBox.IsAncestorOf(element)))
            {
                isMouseOverTextPathBox = true;
            }
            else
            {
                isMouseOverTextPathBox = false;
            }

            if (isLayoutPending != isMouseOverTextPathBox)
            {
                isLayoutPending = isMouseOverTextPathBox;

                if (GetSearchFilter() != null)
                {
                    UpdateHeaderImage();
                }
            }
        }

        /// <summary>
        /// Leaving the control resets the over-text-box state and refreshes the header under the
        /// same search condition as OnMouseMoved.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (isLayoutPending)
            {
                isLayoutPending = false;

                if (GetSearchFilter() != null)
                {
                    UpdateHeaderImage();
                }
            }
        }

        /// <summary>
        /// Scans the position combo box items in order and returns the first node whose normalized
        /// comparison key equals the target's, with its index. Non-node items are skipped. An empty
        /// ID, no provider or no match returns false with item null.
        /// </summary>
        private bool TryFindBreadcrumbItem(
            string nodeID,
            out NodeLookupResult item)
        {
            item = null;

            //
            // Validation.
            //

            if (String.IsNullOrEmpty(nodeID))
                return false;

            var provider = FileSystemProvider;
            if (provider == null)
                return false;

            //
            // Perform enumeration.
            //

            string expectedCompareKey = provider.GetNodeIDComparisonKey(nodeID, IDComparisonType.Normalized);

            for (int i = 0; i < GetFileList().PositionComboBox.Items.Count; i++)
            {
                if (!(GetFileList().PositionComboBox.Items[i] is IFileSystemNode node))
                    continue;

                string compareKey = provider.GetNodeIDComparisonKey(node.ID, IDComparisonType.Normalized);

                if (String.CompareOrdinal(expectedCompareKey, compareKey) != 0)
                    continue;

                var result = new NodeLookupResult { Node = node };

                result.SetIndex(i);

                item = result;

                //
                // Success.
                //

                return true;
            }

            //
            // Failed to find the item.
            //

            return false;
        }

        /// <summary>
        /// Puts keyboard focus in the position combo box if it is not already within it, then marks
        /// the node as the current breadcrumb location and selects it. A null node does nothing.
        /// </summary>
        private void SelectItem(object node)
        {
            if (node == null)
                return;

            //
            // Activate the control.
            //

            if (!GetFileList().PositionComboBox.IsKeyboardFocusWithin)
            {
                GetFileList().PositionComboBox.Focus();
            }

            //
            // Update the path suggestions.
            //


            //
            // Mark the node as the breadcrumbs current location.
            //

            GetFileList().SetCurrentLocationAsAncestor(node);
            GetFileList().SelectedItem = node;
        }

        /// <summary>
        /// Returns true for Tab or Shift+Tab while focus is inside the breadcrumbs. Any other
        /// modifier combination, such as Ctrl+Tab, or any other key returns false.
        /// </summary>
        public bool PreviewKeyboardNavigation(Key key)
        {
            if (key == Key.Tab)
            {
                if ((Keyboard.Modifiers == ModifierKeys.None) ||
                     (Keyboard.Modifiers == ModifierKeys.Shift))
                {
                    if (Breadcrumbs.IsKeyboardFocusWithin)
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region Operations

        /// <summary>
        /// The click is ignored when CanCreateDirectory is false, so a stale button cannot open the
        /// creation UI.
        /// </summary>
        private void OnCreateDirectoryClicked(object sender, RoutedEventArgs e)
        {
            if (!CanCreateDirectory)
                return;

            ShowDirectoryCreationUI();
        }

        #endregion

        #region Win32

        /// <summary>
        /// Returns true early when no valid screen device context is obtained; the using block
        /// releases the DC before the window checks run. Otherwise it reports whether the
        /// foreground window has a child window matching the resource-string class, and false when
        /// there is no foreground window.
        /// </summary>
        private static bool HasShellWindowFocus()
        {
            using (RetrievedDCSafeHandle dc = User32.GetDC(IntPtr.Zero))
            {
                if (dc.IsInvalid)
                    return true;
            }

            IntPtr window = User32.GetForegroundWindow();
            if (window == IntPtr.Zero)
                return false;

            window = Win32Utilities.FindChildWindow(window, IntPtr.Zero, ResourceStrings.GetString(1711089531), null);
            return window != IntPtr.Zero;
        }

        #endregion

        #region Search

        /// <summary>
        /// Null means no search is active; SetSearchFilter never stores an empty string.
        /// </summary>
        public string GetSearchFilter()
        {
            return filterText;
        }

        /// <summary>
        /// Empty input becomes null, so "" and null count as the same filter and an unchanged value
        /// returns before any work. History is updated after the filter changes: leaving an
        /// existing filter replaces the current entry, while starting a search appends one.
        /// Example: none to "a" appends an entry, and "a" to "b" replaces it.
        /// </summary>
        public void SetSearchFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
                filter = null;

            if (filterText == filter)
                return;

            try
            {
                Thread thread = refreshThread;
                if (thread != null)
                {
                    thread.Abort();
                    thread.Join();
                }
            }
            catch
            {
            }

            // isBusy stays set through the history update and refresh, and the finally clears it
            // even if Refresh throws.
            isBusy = true;

            try
            {
                string previousFilter = filterText;
                if (TrySetSearchFilter(filter))
                {
                    RecordLocation(previousFilter != null);
                    Refresh();
                }
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Stores the filter, redraws the header and raises the location-changed handlers. It
        /// returns false without side effects when the value is unchanged.
        /// </summary>
        private bool TrySetSearchFilter(string filter)
        {
            if (filterText == filter)
                return false;

            filterText = filter;
            UpdateHeaderImage();
            locationChangedHandler?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Lock-free add: the combined delegate is published only if the field still holds the
        /// snapshot it was built from, and otherwise the loop retries with the newer value.
        /// </summary>
        public void AddLocationChangedHandler(EventHandler handler)
        {
            EventHandler current = locationChangedHandler;
            EventHandler original;

            do
            {
                original = current;
                var combined = (EventHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref locationChangedHandler, combined, original);
            }
            while (current != original);
        }

        /// <summary>
        /// Same compare-and-swap loop as the add; removing a handler that was never added leaves
        /// the invocation list unchanged.
        /// </summary>
        public void RemoveLocationChangedHandler(EventHandler handler)
        {
            EventHandler current = locationChangedHandler;
            EventHandler original;

            do
            {
                original = current;
                var remaining = (EventHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref locationChangedHandler, remaining, original);
            }
            while (current != original);
        }

        #endregion

        #region Navigation History

        /// <summary>
        /// changeEntries holds up to ten entries and historyIndex points at the current one. A
        /// current location with an empty ID is not recorded. Entries pair the location with the
        /// filter that is now set.
        /// </summary>
        private void RecordLocation(bool replaceCurrent)
        {
            string nodeID = CurrentLocationID;
            if (string.IsNullOrEmpty(nodeID))
                return;

            var entry = new HistoryEntry { NodeID = nodeID, Filter = GetSearchFilter() };

            // Replace mode removes the current entry. If the one before it equals the new entry,
            // the index steps back onto it instead of inserting a duplicate. Otherwise the new
            // entry is inserted at the same index.
            if (replaceCurrent)
            {
                if (historyIndex < 0 || historyIndex > changeEntries.Count - 1)
                    return;

                changeEntries.RemoveAt(historyIndex);

                int previousIndex = historyIndex - 1;
                if (previousIndex >= 0 && previousIndex <= changeEntries.Count - 1 && changeEntries[previousIndex] == entry)
                {
                    historyIndex = previousIndex;
                    return;
                }

                changeEntries.Insert(historyIndex, entry);
                return;
            }

            HistoryEntry currentEntry = default(HistoryEntry);
            if (historyIndex >= 0 && historyIndex <= changeEntries.Count - 1)
                currentEntry = changeEntries[historyIndex];

            // Recording the entry already shown is a no-op, so repeated refreshes do not grow the
            // history.
            if (currentEntry == entry)
                return;

            if (historyIndex < -1)
                historyIndex = -1;

            if (historyIndex > changeEntries.Count - 1)
                historyIndex = changeEntries.Count - 1;

            // Appending after the current entry drops every forward entry. Example: [A,B,C] at
            // index 1 plus D gives [A,B,D,C], then the loop trims it to [A,B,D] at index 2.
            if (changeEntries.Count == 0)
            {
                historyIndex = 0;
                changeEntries.Add(entry);
            }
            else
            {
                historyIndex++;
                changeEntries.Insert(historyIndex, entry);

                while (historyIndex < changeEntries.Count - 1)
                    changeEntries.RemoveAt(changeEntries.Count - 1);
            }

            // An eleventh entry removes the oldest one and shifts the index down so it still
            // points at the same entry.
            if (changeEntries.Count > 10)
            {
                changeEntries.RemoveAt(0);
                historyIndex--;
            }
        }

        /// <summary>
        /// An out-of-range index is ignored. ChangeLocation receives both the node and the stored
        /// filter, so a search is replayed as well as the folder.
        /// </summary>
        private void RestoreHistoryEntry()
        {
            if (historyIndex < 0 || historyIndex > changeEntries.Count - 1)
                return;

            var entry = changeEntries[historyIndex];
            ChangeLocation(entry.NodeID, entry.Filter);
        }

        /// <summary>
        /// Needs an earlier entry and at least two entries, and is refused while suppressed or
        /// disabled.
        /// </summary>
        public bool CanNavigateBack()
        {
            if (IsSuppressed() || isDisabled)
                return false;

            return historyIndex >= 1 && changeEntries.Count > 1;
        }

        /// <summary>
        /// The index moves before the entry is restored, and nothing happens when already at the
        /// first entry.
        /// </summary>
        public void NavigateBack()
        {
            if (historyIndex <= 0)
                return;

            historyIndex--;
            RestoreHistoryEntry();
        }

        /// <summary>
        /// A search entry is named by its filter text; otherwise the provider supplies the node
        /// name. Null is returned when there is no earlier entry, no provider or no such node.
        /// </summary>
        public string GetBackLocationName()
        {
            int index = historyIndex - 1;

            if (index < 0 || index > changeEntries.Count - 1)
                return null;

            var entry = changeEntries[index];

            var name = entry.Filter;

            if (name == null)
            {
                var provider = FileSystemProvider;
                if (provider == null)
                    return null;

                var value = provider.GetNodeByID(entry.NodeID, FileSystemNodeProperties.Name);
                if (value == null)
                    return null;
                name = value.Name;
            }

            return name;
        }

        /// <summary>
        /// Needs a later entry, and is refused while suppressed or disabled.
        /// </summary>
        public bool CanNavigateForward()
        {
            if (IsSuppressed() || isDisabled)
                return false;

            return historyIndex < changeEntries.Count - 1 && changeEntries.Count > 1;
        }

        /// <summary>
        /// Mirror of NavigateBack: nothing happens at the last entry.
        /// </summary>
        public void NavigateForward()
        {
            if (historyIndex >= changeEntries.Count - 1)
                return;

            historyIndex++;
            RestoreHistoryEntry();
        }

        /// <summary>
        /// Same naming rules as GetBackLocationName, applied to the next entry.
        /// </summary>
        public string GetForwardLocationName()
        {
            int index = historyIndex + 1;

            if (index < 0 || index > changeEntries.Count - 1)
                return null;

            var entry = changeEntries[index];

            var name = entry.Filter;

            if (name == null)
            {
                var provider = FileSystemProvider;
                if (provider == null)
                    return null;

                var value = provider.GetNodeByID(entry.NodeID, FileSystemNodeProperties.Name);
                if (value == null)
                    return null;
                name = value.Name;
            }

            return name;
        }

        #endregion

        #region Node Images

        /// <summary>
        /// Small images are used only in Details view with no search active, so search results show
        /// large images in every view. Example: Details view with a filter requests LargeImage.
        /// </summary>
        private FileSystemNodeProperties GetNodeProperties(bool isFileType, FileSystemViewMode viewMode)
        {
            bool preferSmall = viewMode == FileSystemViewMode.Details && filterText == null;

            if (isFileType)
                return preferSmall ? FileSystemNodeProperties.FileTypeSmallImage : FileSystemNodeProperties.FileTypeLargeImage;

            return preferSmall ? FileSystemNodeProperties.SmallImage : FileSystemNodeProperties.LargeImage;
        }

        /// <summary>
        /// Must pick the same size as GetNodeProperties, because only the requested property is
        /// loaded on the fetched node.
        /// </summary>
        private object GetNodeImage(IFileSystemNode node, bool isFileType, FileSystemViewMode viewMode)
        {
            bool preferSmall = viewMode == FileSystemViewMode.Details && filterText == null;

            if (isFileType)
                return preferSmall ? node.FileTypeSmallImage : node.FileTypeLargeImage;

            return preferSmall ? node.SmallImage : node.LargeImage;
        }

        /// <summary>
        /// One annotation key per combination of image kind and view mode; the node argument does
        /// not affect the key.
        /// </summary>
        private static string GetAnnotationKey(FileSystemNode node, bool isFileType, FileSystemViewMode viewMode)
        {
            if (isFileType)
            {
                if (viewMode == FileSystemViewMode.Details)
                    return ResourceStrings.GetString(1711089408);

                return ResourceStrings.GetString(1711089442);
            }

            if (viewMode == FileSystemViewMode.Details)
                return ResourceStrings.GetString(1711089604);

            return ResourceStrings.GetString(1711089646);
        }

        /// <summary>
        /// An image counts as already loaded when its key is present in the annotations; the stored
        /// value is null and only presence matters.
        /// </summary>
        private static bool GetNodeImageValidityFlag(FileSystemNode node, bool isFileType, FileSystemViewMode viewMode)
        {
            var key = GetAnnotationKey(node, isFileType, viewMode);

            return key != null && node.Annotations.ContainsKey(key);
        }

        /// <summary>
        /// Setting stores the key with a null value, and clearing removes it.
        /// </summary>
        private static void SetAnnotationFlag(FileSystemNode node, bool isFileType, FileSystemViewMode viewMode, bool value)
        {
            var key = GetAnnotationKey(node, isFileType, viewMode);
            if (key != null)
            {
                if (value)
                    node.Annotations[key] = null;
                else
                    node.Annotations.RemoveKey(key);
            }
        }

        /// <summary>
        /// Stores the loaded image and recomputes the displayed one, preferring the node's own
        /// image over its file-type image. Example: in Details view a new file-type image is shown
        /// only while SmallImage is null. A null node image falls back to the file-type image. The
        /// loaded flag is set even when the image is null, so the load is not retried.
        /// </summary>
        private static void SetNodeImages(FileSystemNode node, object image, bool isFileType, FileSystemViewMode viewMode)
        {
            if (isFileType)
            {
                if (viewMode == FileSystemViewMode.Details)
                {
                    node.FileTypeSmallImage = image;
                    node.DisplaySmallImage = node.SmallImage ?? image;
                }
                else
                {
                    node.FileTypeLargeImage = image;
                    node.DisplayLargeImage = node.LargeImage ?? image;
                }
            }
            else
            {
                if (viewMode == FileSystemViewMode.Details)
                {
                    node.SmallImage = image;
                    node.DisplaySmallImage = image ?? node.FileTypeSmallImage;
                }
                else
                {
                    node.LargeImage = image;
                    node.DisplayLargeImage = image ?? node.FileTypeLargeImage;
                }
            }

            SetAnnotationFlag(node, isFileType, viewMode, true);
        }

        /// <summary>
        /// Loads file-type images synchronously for the given nodes or, when null, the clipboard
        /// agent's items. Nodes that are not FileSystemNode, the anchor node and nodes already
        /// flagged are skipped. Any exception ends the loop, leaving the remaining nodes without
        /// images.
        /// </summary>
        private void GetAdjacentSelectionInfo(IEnumerable<IFileSystemNode> nodes)
        {
            try
            {
                nodes = nodes ?? clipboardItems?.UnderlyingItems;

                if (nodes == null)
                    return;

                FileSystemViewMode viewMode = GetViewMode();

                foreach (IFileSystemNode node in nodes)
                {
                    if (!(node is FileSystemNode stub))
                        continue;

                    if (stub == anchorNode)
                        continue;

                    if (GetNodeImageValidityFlag(stub, true, viewMode))
                        continue;

                    var updateNode = FileSystemProvider.GetNodeByID(stub.ID, GetNodeProperties(true, viewMode));
                    var updatedImageObject = GetNodeImage(updateNode, true, viewMode);

                    var imageSource = updatedImageObject != null ? imageSourceFactory.GetImageSource(updatedImageObject) : null;

                    SetNodeImages(stub, imageSource, true, viewMode);
                }
            }
            catch
            {
                // Error occurred. Don't update the item.
                return;
            }
        }

        /// <summary>
        /// Worker loop that drains nodeCache in batches under the lock. It clears isFocusRestoring
        /// inside the same lock when the cache is empty, so a concurrent QueueNodeImageLoad either
        /// adds to the cache before the drain sees it or starts a new worker. A failing batch is
        /// swallowed and the loop continues. Node ID and view mode come from the request captured
        /// when the worker started.
        /// </summary>
        private void ProcessPendingNodes(object state)
        {
            var request = (NodeImageRequest)state;

            while (true)
            {
                List<IFileSystemNode> batch;

                lock (nodeCache)
                {
                    if (nodeCache.Count == 0)
                    {
                        isFocusRestoring = false;
                        break;
                    }

                    batch = new List<IFileSystemNode>(nodeCache);
                    nodeCache.Clear();
                }

                try
                {
                    ApplyNodeImages(request.GetNodeID(), request.GetViewMode(), batch);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs on the worker: it fetches each node's own image and builds the image sources off
        /// the UI thread, then applies them in one synchronous Dispatcher.Invoke. It also sets the
        /// file-type flag, so GetAdjacentSelectionInfo skips these nodes afterwards. Each item is
        /// cast to FileSystemNode, so any other node type throws and ProcessPendingNodes drops the
        /// batch.
        /// </summary>
        private void ApplyNodeImages(string nodeID, FileSystemViewMode requestedViewMode, IList<IFileSystemNode> nodes)
        {
            var nodeUpdates = new Dictionary<FileSystemNode, object>();

            foreach (FileSystemNode stub in nodes)
            {
                // Nodes whose name matches this resource string get no image lookup.
                if (stub.Name.Equals(ResourceStrings.GetString(1711088533), StringComparison.Ordinal))
                    continue;

                if (GetNodeImageValidityFlag(stub, false, requestedViewMode))
                    continue;

                var updateNode = FileSystemProvider.GetNodeByID(stub.ID, GetNodeProperties(false, requestedViewMode));
                var updatedImageObject = GetNodeImage(updateNode, false, requestedViewMode);

                var imageSource = updatedImageObject != null ? imageSourceFactory.GetImageSource(updatedImageObject) : null;

                nodeUpdates[stub] = imageSource;
            }

            if (nodeUpdates.Count == 0)
                return;

            Dispatcher.Invoke(() =>
            {
                foreach (var i in nodeUpdates)
                {
                    var node = i.Key;

                    SetNodeImages(node, i.Value, false, requestedViewMode);
                    SetAnnotationFlag(node, true, requestedViewMode, true);
                }
            });
        }

        /// <summary>
        /// Queues nodes, or the clipboard agent's items when nodes is null, and does nothing when
        /// AlternativeDataProvider is set. A new STA background worker is started only when none is
        /// running, and the current location and view mode are captured for it at that moment.
        /// </summary>
        private void QueueNodeImageLoad(IEnumerable<IFileSystemNode> nodes)
        {
            if (AlternativeDataProvider != null)
                return;

            nodes = nodes ?? clipboardItems?.UnderlyingItems;

            if (nodes == null)
                return;

            lock (nodeCache)
            {
                nodeCache.AddRange(nodes);

                if (!isFocusRestoring)
                {
                    isFocusRestoring = true;

                    backgroundThread = new Thread(new ParameterizedThreadStart(ProcessPendingNodes)) { IsBackground = true };
                    backgroundThread.SetApartmentState(ApartmentState.STA);

                    var request = new NodeImageRequest();
                    request.SetNodeID(CurrentLocationID);
                    request.SetViewMode(GetViewMode());

                    backgroundThread.Start(request);
                }
            }
        }

        /// <summary>
        /// Empties the queue and detaches the worker under the lock, then aborts and joins it
        /// outside the lock, because the worker takes the same lock and joining while holding it
        /// could block both threads.
        /// </summary>
        private void StopNodeImageWorker()
        {
            Thread worker;

            lock (nodeCache)
            {
                nodeCache.Clear();
                isFocusRestoring = false;
                worker = backgroundThread;
                backgroundThread = null;
            }

            if (worker != null && worker.IsAlive)
            {
                worker.Abort();
                worker.Join();
            }
        }

        #endregion
    }
}
