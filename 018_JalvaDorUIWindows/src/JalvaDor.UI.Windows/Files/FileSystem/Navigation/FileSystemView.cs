/*
 * Implements the drag-and-drop and clipboard behaviour of a file list view. For outbound drags,
 * TryStartDrag packages the selected nodes, creates a hidden placeholder file in a private
 * temporary directory and offers it as a file drop. When a file with that placeholder's name
 * appears elsewhere in the local file system, OnLocalFileChanged deletes it and transfers the real
 * nodes into that folder through PerformBulkTransfer. The handoff relies on dragData,
 * dropTargetId, dragEffect and isDropPending, which are shared under lockObject. Incoming drags
 * are cached in dragDataCache by the drag handlers, validated in OnDrop and carried out in
 * OnDropCompleted, while the clipboard handlers keep cut highlighting and file-drop formats in
 * sync.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Clipboard;
using JalvaDor.UI.Windows.Files.FileSystem;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.Windows.Contracts.Files.FileSystem.Local;
using JalvaDor.Windows.Contracts.UI.Files;
using JalvaDor.Windows.Contracts.UI.Input;

namespace Dialogs
{
    sealed partial class FileSystemView : UserControl, IFileSystemUI, IClipboardSupportAgent, IFocusScope, IWindowsFileSystemUI
    {
        #region Methods

        #region Model

        #region Drag and drop support

        #region OnPreviewMouseMove

        /// <summary>
        /// Drags start only over the list's render area; if TryStartDrag consumed the event, the
        /// base handler is skipped so the list does not also treat the move as a selection gesture.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Checks that the pointer is over the list's render area before any drag logic runs.
            if (VisualTreeUtilities.DoesMouseHitRenderArea(GetFileList().ListView, e))
            {
                TryStartDrag(e);
                if (e.Handled)
                    return;
            }

            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Starts an outbound drag once the left button is held and the pointer has moved far
        /// enough from dragStartPoint. The drag ends with a bulk transfer triggered either by
        /// HandleDragCompleted or by the placeholder file reaching a local folder.
        /// </summary>
        void TryStartDrag(MouseEventArgs e)
        {
            if (!dragStartPoint.HasValue || e.LeftButton != MouseButtonState.Pressed)
                return;

            // With nothing selected, the recorded start point is dropped so a later selection does
            // not begin a drag from a stale position.
            if (!GetFileList().HasSelectedItems)
            {
                dragStartPoint = null;
                return;
            }

            // From here on, the move is consumed even if a later check stops the drag, so selected
            // items are not rubber-band reselected while a drag is being considered.
            e.Handled = true;

            if (IsSuppressed())
                return;

            if (GetFileList().ListView.SelectedItems.Count <= 0)
                return;

            // isDragOver guards against starting a second drag while the first one is still inside
            // DoDragDrop.
            if (isDragOver)
                return;

            // The threshold is the larger of 5 px and the system drag distance on each axis. With
            // a system value of 4, a move of 3 px across and 4 px down starts nothing, but 5 px on
            // either axis starts the drag.
            Point mousePosition = e.GetPosition(GetFileList().ListView);
            if (Math.Abs(mousePosition.X - dragStartPoint.Value.X) < Math.Max(5.0, SystemParameters.MinimumHorizontalDragDistance) &&
                Math.Abs(mousePosition.Y - dragStartPoint.Value.Y) < Math.Max(5.0, SystemParameters.MinimumVerticalDragDistance))
                return;

            // projectedDefaultDragDropEffect stays null unless the alternative provider forces an
            // effect, and only that forced value is written into the drag data as the allowed
            // effect.
            DragDropEffects? projectedDefaultDragDropEffect = null;
            DragDropEffects defaultDragDropEffect;

            if (AlternativeDataProvider != null && AlternativeDataProvider.DefaultDragEffect != null)
            {
                // Parses the provider's effect name into the DragDropEffects enum, so the text
                // must match one of its member names.
                projectedDefaultDragDropEffect = defaultDragDropEffect = (DragDropEffects)Enum.Parse(typeof(DragDropEffects), AlternativeDataProvider.DefaultDragEffect);
            }
            else
            {
                // With a valid project the default is Move; otherwise it is Copy.
                defaultDragDropEffect = HasValidProject() ? DragDropEffects.Move : DragDropEffects.Copy;
            }

            // Modifier keys flip the default. A Copy default becomes Move while Shift is held, and
            // a Move default becomes Copy while Ctrl is held. For example, with a valid project
            // and Ctrl down, the result is Copy.
            if (defaultDragDropEffect == DragDropEffects.Copy)
                defaultDragDropEffect = (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? DragDropEffects.Move : DragDropEffects.Copy;
            else
                defaultDragDropEffect = (Keyboard.Modifiers & ModifierKeys.Control) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;

            // A drag is refused when its effect would not be allowed through the clipboard: Move
            // needs cut permission and Copy needs copy permission.
            if (defaultDragDropEffect == DragDropEffects.Move && !CanCutToClipboard)
                return;

            if (defaultDragDropEffect == DragDropEffects.Copy && !CanCopyToClipboard)
                return;

            isDragOver = true;

            // The payload records node IDs, sizes keyed by ID (ordinal comparison), the source
            // project ID and the service name. Receivers such as GetDropEffect and
            // PerformBulkTransfer use these to find the source provider.
            var draggedItems = SelectedNodes;
            var draggedData = new FilesDragAndDropData();
            draggedData.SetFiles(SelectedNodeIDs);
            draggedData.SetFileSizes(draggedItems.ToDictionary(f => f.ID, f => f.Size, StringComparer.Ordinal));
            draggedData.SetId(FileSystemProvider.Project.ID);
            draggedData.SetText(FileSystemProvider.ServiceName);
            draggedData.SetAllowedEffects(projectedDefaultDragDropEffect);
            // The view's own hash code is stored as the target path.
            draggedData.SetTargetPath(GetHashCode().ToString());

            // The placeholder is an empty file with a fresh GUID name in the temporary directory,
            // which is created on first use.
            string path;
            if (!Directory.Exists(GetTemporaryDirectory()))
                Directory.CreateDirectory(GetTemporaryDirectory());
            path = Path.Combine(GetTemporaryDirectory(), Guid.NewGuid().ToString(ResourceStrings.GetString(1711087859)));

            // Publishes the placeholder path and payload before the file exists, and resets
            // dragEffect to null so OnLocalFileChanged waits for this drag's result rather than a
            // previous one.
            lock (lockObject)
            {
                dragData = draggedData;
                dropTargetId = path;
                dragEffect = null;
                isDropPending = false;
            }

            // Creates the empty placeholder and closes it immediately. It is then marked hidden,
            // temporary and not indexed.
            using (File.Create(path)) { }
            File.SetAttributes(
                path,
                FileAttributes.Hidden | FileAttributes.Temporary | FileAttributes.NotContentIndexed
            );

            // Republishes the payload and placeholder path after the file has been created.
            lock (lockObject)
            {
                dragData = draggedData;
                dropTargetId = path;
            }

            // The data object wraps the dragged nodes and runs in asynchronous mode.
            var localFileSystemWindowsDataObject = new FileSystemDataObject(FileSystemProvider, draggedItems);
            localFileSystemWindowsDataObject.SetAsyncMode(true);

            var dataObject = localFileSystemWindowsDataObject;

            // Offers the internal payload under a custom format, the placeholder as the only
            // file-drop path, and the nodes' paths as text. Three further custom formats are
            // registered with null values.
            dataObject.SetData(ResourceStrings.GetString(1711087755), draggedData);
            dataObject.SetData(DataFormats.FileDrop, new[] { path });
            dataObject.SetData(DataFormats.UnicodeText, BuildNodePathText(draggedData.GetFiles()));
            SetPreferredDropEffect(dataObject, defaultDragDropEffect);
            dataObject.SetData(ResourceStrings.GetString(1711087103), null);
            dataObject.SetData(ResourceStrings.GetString(1711087013), null);
            dataObject.SetData(ResourceStrings.GetString(1711087000), null);

            // Whatever effect DoDragDrop returns is recorded under the lock; OnLocalFileChanged
            // polls for this value before it transfers.
            var effect = FileSystemDataObject.DoDragDrop(GetFileList().ListView, dataObject, DragDropEffects.All);

            lock (lockObject)
            {
                dragEffect = effect;
            }

            // Clears the drag flags after the drag loop returns so the next mouse move can start a
            // new drag.
            isDragOver = false;
            dragStartPoint = null;

            GetFileList().EndDrag();

            // HandleDragCompleted runs only when the drop target reported a non-None effect.
            if (effect != DragDropEffects.None)
            {
                HandleDragCompleted();
            }
        }

        #endregion

        #region OnPreviewMouseRightButtonDown

        /// <summary>
        /// Right-click selection works like Explorer: right-clicking an unselected item selects
        /// just that item, while right-clicking inside an existing selection keeps it and only
        /// moves the active item.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // isDropAllowed is reset on every right press and set only while the list is
            // refreshing; OnPreviewMouseRightButtonUp reads it to swallow the matching release.
            isDropAllowed = false;

            if (VisualTreeUtilities.DoesMouseHitRenderArea(GetFileList().ListView, e))
            {
                // During a refresh the press is consumed and flagged, so the release produces no
                // context menu.
                if (isRefreshing)
                {
                    isDropAllowed = true;
                    e.Handled = true;
                }
                else if (IsSuppressed())
                {
                    e.Handled = true;
                }
                else
                {
                    var itemUnderMouseCursor = GetFileList().GetItemAt(e.GetPosition(GetFileList().ListView));

                    if (itemUnderMouseCursor != null)
                    {
                        // Replacing the selection also moves focus to the items panel.
                        if (!GetFileList().ListView.SelectedItems.Contains(itemUnderMouseCursor))
                        {
                            GetFileList().ListView.SelectedItem = itemUnderMouseCursor;
                            GetFileList().SetActiveItem(itemUnderMouseCursor);

                            FocusItemsPanel(false);
                        }
                        else
                        {
                            GetFileList().SetActiveItem(itemUnderMouseCursor);
                        }
                    }
                }
            }

            base.OnPreviewMouseRightButtonDown(e);
        }

        #endregion

        #region OnPreviewMouseRightButtonUp

        /// <summary>
        /// Shows the context menu on right-button release over the list, unless the press was
        /// swallowed during a refresh or the view is suppressed.
        /// </summary>
        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Reads the flag before clearing it, so each press affects at most one release.
            bool canInternalContextMenuBeDisplayed = isDropAllowed;
            isDropAllowed = false;

            if (VisualTreeUtilities.DoesMouseHitRenderArea(GetFileList().ListView, e))
            {
                if (IsSuppressed() || canInternalContextMenuBeDisplayed)
                {
                    e.Handled = true;

                    return;
                }

                // When the pointer counts as over an item but no item is returned at that point,
                // the selection is cleared before the menu is shown. The active item is then
                // re-applied, so the menu targets no selected nodes.
                if (GetFileList().IsMouseOverItem(e.GetPosition(GetFileList().ListView)))
                {
                    if (GetFileList().GetItemAt(e.GetPosition(GetFileList().ListView)) == null)
                    {
                        GetFileList().ListView.SelectedItems.Clear();
                        object activeItem = GetFileList().ActiveItem;
                        if (activeItem != null)
                            GetFileList().SetActiveItem(activeItem);
                    }

                    ShowContextMenu(true);
                }
            }
        }

        #endregion

        #region GetTemporaryDirectory
        /// <summary>
        /// Builds the temporary directory path from the resource location service on first call and
        /// caches it in resourceLocation for later calls.
        /// </summary>
        string GetTemporaryDirectory()
        {
            if (resourceLocation == null)
                resourceLocation = Path.Combine(resourceLocationService.TemporaryDirectoryPath, ResourceStrings.GetString(1711087784));

            return resourceLocation;
        }
        #endregion

        #region BuildNodePathText
        /// <summary>
        /// Joins the provider paths of the given node IDs with a resource-defined separator,
        /// placing it between entries only. An empty array yields an empty string.
        /// </summary>
        string BuildNodePathText(string[] ids)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < ids.Length; i++)
            {
                if (i != 0)
                    sb.Append(ResourceStrings.GetString(1711087805));

                sb.Append(FileSystemProvider.GetNodeByID(ids[i], FileSystemNodeProperties.Path).Path);
            }

            return sb.ToString();
        }
        #endregion

        #region OnLocalFileChanged
        /// <summary>
        /// Handles a local file system change raised while an outbound drag may be active. It
        /// returns true only when the changed node is this drag's placeholder, in which case it
        /// deletes the placeholder and starts the transfer; otherwise it returns false.
        /// </summary>
        bool OnLocalFileChanged(FileSystemNodeChangedEventArgs args)
        {
            string path;
            FilesDragAndDropData localData;
            bool doNotRestore;

            // Takes a consistent snapshot of the shared drag state under the lock.
            lock (lockObject)
            {
                path = dropTargetId;
                localData = dragData;
                doNotRestore = isDropPending;
            }

            // A null dropTargetId means no outbound drag is active.
            if (path == null)
                return false;

            var dragAndDropFS = (IFileSystemProvider)localFileSystem;

            // Only changes in the same project as the local file system provider are considered.
            if (args.Project != dragAndDropFS.Project)
                return false;

            var droppedNode = dragAndDropFS.GetNodeByID(args.FileNodeID, FileSystemNodeProperties.Default);

            // The placeholder's own creation inside the temporary directory is ignored; only a
            // copy landing elsewhere counts as a drop.
            if (droppedNode.Path.StartsWith(GetTemporaryDirectory()))
                return false;

            // Matches the node to the placeholder by file name, ignoring case.
            if (!droppedNode.Name.Equals(Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                return false;

            // Removes the placeholder after a 100 ms pause; any failure to delete it is ignored.
            if (File.Exists(droppedNode.Path))
            {
                Thread.Sleep(100);

                try
                {
                    File.Delete(droppedNode.Path);
                }
                catch
                {
                }
            }

            // Polls every 50 ms until TryStartDrag stores the effect that DoDragDrop returned.
            DragDropEffects? effect = null;

            while (!effect.HasValue)
            {
                lock (lockObject)
                {
                    effect = dragEffect;
                }

                Thread.Sleep(50);
            }

            // While a drop is pending, the shared drag state is kept; otherwise it is cleared so
            // later file changes no longer match this placeholder.
            if (!doNotRestore)
            {
                lock (lockObject)
                {
                    dragData = null;
                    dropTargetId = null;
                    dragEffect = null;
                }
            }

            // The folder that received the placeholder becomes the target container. A Copy bit in
            // the effect selects Copy and anything else selects Move. No target suggestion is
            // allowed and the transfer is flagged as drag-and-drop.
            PerformBulkTransfer(
                localData,
                dragAndDropFS.GetNodeIDFromPath(Path.GetDirectoryName(droppedNode.Path), FileSystemNodeType.Container),
                dragAndDropFS.Project,
                dragAndDropFS.ServiceName,
                (effect.Value & DragDropEffects.Copy) != 0 ? UniformBulkOperationType.Copy : UniformBulkOperationType.Move,
                false,
                true,
                null
            );

            return true;
        }
        #endregion

        /// <summary>
        /// Builds the payload for an incoming drag. It tries three sources in order: the internal
        /// payload format, Windows file-drop paths converted to node IDs of the local file system,
        /// and finally a virtual directory attached from the data object. It returns null when none
        /// applies.
        /// </summary>
        FilesDragAndDropData BuildDragData(DragEventArgs e)
        {
            var internalDragDropData = e.Data.GetData(ResourceStrings.GetString(1711087755)) as FilesDragAndDropData;
            if (internalDragDropData == null)
            {
                // The default effect is resolved once and stored as the allowed effect for either
                // external branch.
                var defaultDragEffect = ResolveDefaultDragEffect(e.Data);

                if (e.Data.GetData(DataFormats.FileDrop) is string[] localPaths)
                {
                    var context = new DragSourceContext();
                    context.LocalFileSystem = localFileSystem;
                    var projectedDragData = new FilesDragAndDropData();
                    projectedDragData.SetId(((IFileSystemProvider)context.LocalFileSystem).Project.ID);
                    projectedDragData.SetText(((IFileSystemProvider)context.LocalFileSystem).ServiceName);
                    projectedDragData.SetFiles(localPaths.Select(context.ConvertPath).ToArray());
                    projectedDragData.SetAllowedEffects(defaultDragEffect);
                    internalDragDropData = projectedDragData;
                }
                else
                {
                    // If building the virtual-directory payload throws, the scope is disposed and
                    // the result stays null.
                    var virtualDirectory = TryAttachVirtualDirectory(e.Data);
                    if (virtualDirectory != null)
                    {
                        try
                        {
                            var virtualDragData = new FilesDragAndDropData(virtualDirectory);
                            virtualDragData.SetId(((IFileSystemProvider)virtualDirectory.GetProvider()).Project.ID);
                            virtualDragData.SetText(((IFileSystemProvider)virtualDirectory.GetProvider()).ServiceName);
                            virtualDragData.SetAllowedEffects(defaultDragEffect);
                            internalDragDropData = virtualDragData;
                        }
                        catch
                        {
                            virtualDirectory.Dispose();
                        }
                    }
                }
            }

            return internalDragDropData;
        }

        /// <summary>
        /// Attaches the data object's file contents as a virtual directory of the Windows local
        /// file system provider and returns a scope for that placeholder. It returns null for a
        /// null data object, a provider that is not Windows-local, a data object without a
        /// recognised file source, an empty placeholder, or any exception.
        /// </summary>
        VirtualDirectoryScope TryAttachVirtualDirectory(IDataObject dataObject)
        {
            try
            {
                if (dataObject == null)
                    return null;

                var windowsLocalFileSystem = localFileSystem as IWindowsLocalFileSystemProvider;
                if (windowsLocalFileSystem == null)
                    return null;

                if (!CanWrapDataObject(dataObject))
                    return null;

                var virtualFilesMedium = WrapDataObjectAsMedium(dataObject);
                string placeholder = windowsLocalFileSystem.AttachMediumToVirtualDirectory(virtualFilesMedium);

                if (string.IsNullOrEmpty(placeholder))
                    return null;

                return new VirtualDirectoryScope(windowsLocalFileSystem, placeholder);
            }
            catch
            {
                return null;
            }
        }

        static bool CanWrapDataObject(IDataObject dataObject)
        {
            return DataObjectFileSource.IsPresent(dataObject);
        }

        static IVirtualDirectoryMedium WrapDataObjectAsMedium(IDataObject dataObject)
        {
            return new DataObjectFileSource(dataObject);
        }

        /// <summary>
        /// Uses the payload's stored allowed effect when one exists. Otherwise it chooses Move when
        /// the payload comes from this view's project and service and Copy when it does not, then
        /// applies the same Shift/Ctrl flipping as TryStartDrag.
        /// </summary>
        DragDropEffects GetDropEffect(FilesDragAndDropData data)
        {
            DragDropEffects effect;

            if (data.GetAllowedEffects().HasValue)
                effect = data.GetAllowedEffects().Value;
            else
                effect = data.GetId().Equals(FileSystemProvider.Project.ID) && data.GetText() == FileSystemProvider.ServiceName ? DragDropEffects.Move : DragDropEffects.Copy;

            if (effect == DragDropEffects.Copy)
                effect = (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? DragDropEffects.Move : DragDropEffects.Copy;
            else
                effect = (Keyboard.Modifiers & ModifierKeys.Control) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;

            return effect;
        }

        /// <summary>
        /// Stops the drag-hover timer and clears the drop-target highlight when the pointer leaves.
        /// </summary>
        void OnDragLeave(object sender, EventArgs e)
        {
            dragDropTimer.Stop();
            MarkTargetContainerItemThatLocalFilesAreDroppedInto(null);
        }

        /// <summary>
        /// Rebuilds dragDataCache when none is cached or when e.Data differs from dataObject. It
        /// then records e.Data in currentDataObject and clears dataObject, which OnDragEntered
        /// later moves back.
        /// </summary>
        void OnDragOver(object sender, DragEventArgs e)
        {
            if (dragDropTimer.IsEnabled)
                dragDropTimer.Stop();

            if (dragDataCache == null || dataObject != e.Data)
                dragDataCache = BuildDragData(e);

            currentDataObject = e.Data;
            dataObject = null;
        }

        /// <summary>
        /// Moves currentDataObject into dataObject, posts DropDispatchState.Dispatch to run later
        /// on the dispatcher, and restarts the drag-hover timer.
        /// </summary>
        void OnDragEntered(object sender, DragEventArgs e)
        {
            var state = new DropDispatchState();
            state.Owner = this;
            state.DataObject = dataObject = currentDataObject;
            currentDataObject = null;

            Dispatcher.BeginInvoke(new Action(state.Dispatch));

            if (dragDropTimer.IsEnabled)
                dragDropTimer.Stop();

            dragDropTimer.Start();
        }

        /// <summary>
        /// A payload counts as non-empty when it has at least one file ID or, when it has no file
        /// list, a data object. Null data, an empty file list, or neither source returns false.
        /// </summary>
        bool HasDragPayload(FilesDragAndDropData data)
        {
            if (data == null)
            {
                return false;
            }
            else
            {
                if (data.GetFiles() == null)
                {
                    if (data.GetDataObject() == null)
                        return false;
                }
                else
                {
                    if (data.GetFiles().Length == 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Effects are set to None and the event is marked handled first, so every early return
        /// below rejects the drop.
        /// </summary>
        void OnDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            // Drops are refused while a search filter is active.
            if (GetSearchFilter() != null)
                return;

            var dragAndDropData = dragDataCache;
            if (!HasDragPayload(dragAndDropData))
            {
                // An empty payload is disposed and removed from the cache.
                dragDataCache?.Dispose();
                dragDataCache = null;
                return;
            }

            Point mousePosition = e.GetPosition(GetFileList().ListView);
            IFileSystemNode targetNode = null;
            IFileSystemNode theMostSpecificTargetNode = GetFileList().GetItemAt(mousePosition);

            // An item under the pointer becomes the target only if it is not a file. It is also
            // skipped when it is itself among the dragged nodes of the same project, which
            // prevents dropping a folder into itself; otherwise the current location is used.
            if (theMostSpecificTargetNode != null)
            {
                IFileSystemNode actualTargetNode = FileSystemProvider.GetNodeByID(theMostSpecificTargetNode.ID, FileSystemNodeProperties.Type);

                if (actualTargetNode != null && actualTargetNode.NodeType != FileSystemNodeType.File)
                {
                    if (!dragAndDropData.GetId().Equals(FileSystemProvider.Project.ID) ||
                        dragAndDropData.GetFiles()?.Length == 0 ||
                        !FileSystemProvider.ContainsNodeID(dragAndDropData.GetFiles(), theMostSpecificTargetNode.ID, IDComparisonType.Normalized))
                    {
                        targetNode = theMostSpecificTargetNode;
                    }
                }
            }

            string effectiveTargetNodeID = (targetNode == null) ? CurrentLocationID : targetNode.ID;

            // CanDropIntoNode returns true when the target container rejects the payload. In that
            // case, as when the alternative provider disallows drops, the highlight is cleared and
            // the effect stays None.
            if (CanDropIntoNode(effectiveTargetNodeID, dragAndDropData.GetId(), dragAndDropData.GetText(), dragAndDropData.GetFiles()))
            {
                MarkTargetContainerItemThatLocalFilesAreDroppedInto(null);
                e.Effects = DragDropEffects.None;

                return;
            }

            if (AlternativeDataProvider != null && AlternativeDataProvider.CanDropOrPasteFiles == false)
            {
                MarkTargetContainerItemThatLocalFilesAreDroppedInto(null);

                e.Effects = DragDropEffects.None;

                return;
            }

            // For an accepted drop, the target item is highlighted and the effect is computed from
            // the payload and the modifier keys.
            MarkTargetContainerItemThatLocalFilesAreDroppedInto(targetNode);

            e.Effects = GetDropEffect(dragAndDropData);
        }

        /// <summary>
        /// Returns true when the target cannot take the payload. If the container allows no child
        /// types, it returns true. If there are no paths, or both files and containers are allowed,
        /// it returns false. Otherwise each path's type is checked: with only Container allowed, a
        /// File path gives (Container &amp; File) != File, so it returns true.
        /// </summary>
        bool CanDropIntoNode(string targetNodeId, Guid projectId, string serviceName, string[] paths)
        {
            FileSystemNodeType allowedTypesInTargetContainer = contextInfoProvider.GetAllowedChildNodeTypes(targetNodeId);

            if (allowedTypesInTargetContainer == FileSystemNodeType.None)
            {
                return true;
            }

            if (paths == null || paths.Length == 0)
                return false;

            if (allowedTypesInTargetContainer == (FileSystemNodeType.File | FileSystemNodeType.Container))
            {
                return false;
            }

            FileSystemNodeType pathType;
            // Looks up the source provider from the payload's project ID and service name so the
            // node types can be read from the source side.
            var sourceProject = workspaceManagement.Value.Solution.TryGetItem(projectId) as IProject;
            var sourceFileSystemProvider = providerService.GetProvider(sourceProject, serviceName);

            foreach (string path in paths)
            {
                pathType = sourceFileSystemProvider.GetNodeByID(path, FileSystemNodeProperties.Type).NodeType;

                if ((allowedTypesInTargetContainer & pathType) != pathType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Carries out an accepted drop into the projected target when it is a container, or into
        /// the current location otherwise. Target suggestion is allowed and the original data
        /// object is passed on.
        /// </summary>
        void OnDropCompleted(object sender, DragEventArgs e)
        {
            try
            {
                var dragDropData = dragDataCache;
                if (!HasDragPayload(dragDropData))
                    return;

                var projectedTargetNode = GetProjectedTargetNode();
                string effectiveTargetNodeID;

                if (projectedTargetNode != null && FileSystemProvider.GetNodeByID(projectedTargetNode.ID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.Container)
                    effectiveTargetNodeID = projectedTargetNode.ID;
                else
                    effectiveTargetNodeID = CurrentLocationID;

                var operationType = GetDropEffect(dragDropData) == DragDropEffects.Copy ? UniformBulkOperationType.Copy : UniformBulkOperationType.Move;
                PerformBulkTransfer(dragDropData, effectiveTargetNodeID, FileSystemProvider.Project, FileSystemProvider.ServiceName, operationType, true, false, e.Data);
            }
            finally
            {
                // The drop-target highlight is cleared even when there is no payload or the
                // transfer throws.
                MarkTargetContainerItemThatLocalFilesAreDroppedInto(null);
            }
        }

        #region Clipboard checks

        /// <summary>
        /// Recomputes the cut highlighting after any clipboard change and invalidates the cached
        /// clipboard check result.
        /// </summary>
        void OnClipboardChanged(object sender, EventArgs e)
        {
            clipboardCheckResult = null;

            if (clipboardDataObject != null)
            {
                bool stillTrackingClipboardContentOwner = false;

                // The clipboard is still ours while its owner-token format equals
                // clipboardDataObject's token. Any exception while reading the clipboard aborts
                // the update.
                try
                {
                    stillTrackingClipboardContentOwner = System.Windows.Clipboard.ContainsData(ResourceStrings.GetString(1711087796)) && System.Windows.Clipboard.GetData(ResourceStrings.GetString(1711087796)) as string == clipboardDataObject.GetOwnerToken();
                }
                catch
                {
                    return;
                }

                if (stillTrackingClipboardContentOwner)
                {
                    // A repeated notification with the same token as lastClipboardText is skipped,
                    // so highlighting is recomputed once per new content.
                    if (clipboardDataObject.GetOwnerToken() != lastClipboardText)
                    {
                        lastClipboardText = clipboardDataObject.GetOwnerToken();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Once another owner has taken the clipboard, the sync timer stops and the
                    // tracked object is released.
                    clipboardTimer.Stop();
                    clipboardDataObject = null;
                }
            }

            if (clipboardItems != null)
            {
                // For a cut (Move) on the clipboard, each listed item is flagged IsCut when its ID
                // is among the clipboard files. The collection's hash code is remembered in
                // cutHashCode only if at least one item was flagged.
                var data = GetPreparedDataForCopyCut(out var uniformBulkOperationType, true);

                if (data != null && uniformBulkOperationType == UniformBulkOperationType.Move)
                {
                    bool highlight = false;

                    foreach (FileSystemNode sourceItem in clipboardItems)
                    {
                        if (FileSystemProvider.ContainsNodeID(data.GetFiles(), sourceItem.ID, IDComparisonType.Normalized))
                        {
                            sourceItem.IsCut = highlight = true;
                        }
                        else
                        {
                            sourceItem.IsCut = false;
                        }
                    }

                    if (highlight)
                    {
                        cutHashCode = clipboardItems.GetHashCode();
                    }
                    else
                    {
                        cutHashCode = 0;
                    }
                }
                else
                {
                    // When the clipboard no longer holds a cut, flags are cleared only if
                    // clipboardItems has the same hash code as the collection that was
                    // highlighted, and cutHashCode is reset to 0.
                    if (clipboardItems.GetHashCode() == cutHashCode)
                    {
                        foreach (FileSystemNode item in clipboardItems)
                        {
                            item.IsCut = false;
                        }

                        cutHashCode = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Timer-driven check that keeps the tracked clipboard object's file-drop format in step
        /// with shell focus. It stops tracking once the owner token no longer matches.
        /// </summary>
        void SyncClipboardDataObject(object sender, EventArgs e)
        {
            clipboardTimer.Stop();

            if (clipboardDataObject == null)
                return;

            try
            {
                if (!System.Windows.Clipboard.ContainsData(ResourceStrings.GetString(1711087796)) || System.Windows.Clipboard.GetData(ResourceStrings.GetString(1711087796)) as string != clipboardDataObject.GetOwnerToken())
                {
                    clipboardDataObject = null;
                    return;
                }
            }
            catch (COMException ex)
            {
                // If the clipboard cannot be opened, the method returns without restarting the
                // timer. Any other COM error is ignored and the sync continues.
                if (ex.HResult == unchecked((int)0x800401D0) /* CLIPBRD_E_CANT_OPEN */)
                {
                    return;
                }
            }

            bool isTransferableByFileDrops = clipboardDataObject.GetDataPresent(DataFormats.FileDrop);
            // File drops are offered only while no shell window has focus.
            bool fileDropsSupported = !HasShellWindowFocus();

            // When the current file-drop presence already matches what focus allows, nothing
            // changes and the timer is simply re-armed.
            if (isTransferableByFileDrops == fileDropsSupported)
            {
                clipboardTimer.Start();
                return;
            }

            // Rebuilds the object as a copy. While a shell window has focus, the file-drop entry
            // is moved into annotations instead of being set as data.
            var composite = clipboardDataObject.CreateCopy();

            foreach (var pair in clipboardDataObject.GetStoredData())
            {
                if (pair.Key == DataFormats.FileDrop && !fileDropsSupported)
                {
                    composite.GetAnnotations().SetAnnotation(DataFormats.FileDrop, pair.Value);
                }
                else
                {
                    composite.SetData(pair.Key, pair.Value);
                }
            }

            // When file drops become allowed again, the paths saved in the annotations are
            // restored as real file-drop data.
            if (fileDropsSupported && !isTransferableByFileDrops)
            {
                string[] fileDrops = clipboardDataObject.GetAnnotations().GetValueOrDefault<string[]>(DataFormats.FileDrop);

                if (fileDrops != null)
                {
                    composite.SetData(DataFormats.FileDrop, fileDrops);
                }
            }

            // The rebuilt object replaces the tracked one and the system clipboard before polling
            // resumes.
            clipboardDataObject = composite;
            System.Windows.Clipboard.SetDataObject(composite);
            clipboardTimer.Start();
        }
        #endregion

        #region ClearCutClipboard
        /// <summary>
        /// Clears the system clipboard only when it currently holds a cut (Move), so a pending copy
        /// survives.
        /// </summary>
        void ClearCutClipboard()
        {
            if (GetPreparedDataForCopyCut(out var uniformBulkOperationType, true) != null && uniformBulkOperationType == UniformBulkOperationType.Move)
                System.Windows.Clipboard.Clear();
        }
        #endregion

        /// <summary>
        /// Builds the shared transfer state and parameters, then runs BulkTransferState.Execute
        /// synchronously on the UI thread through Dispatcher.Invoke. This lets callers on other
        /// threads, such as OnLocalFileChanged, use it as well.
        /// </summary>
        void PerformBulkTransfer(FilesDragAndDropData data, string targetNodeId, IProject targetProject, string targetServiceName, UniformBulkOperationType bulkOperationType, bool allowTargetNodeIdSuggestion, bool isDragAndDrop, IDataObject draggedData)
        {
            var state = new BulkTransferState();
            state.Owner = this;
            state.IsDragAndDrop = isDragAndDrop;
            state.Data = data;
            state.TargetProject = targetProject;
            state.DataObject = draggedData;
            state.OperationType = bulkOperationType;
            state.AllowTargetNodeIdSuggestion = allowTargetNodeIdSuggestion;
            state.SourceProject = workspaceManagement.Value.Solution.TryGetItem(data.GetId()) as IProject;

            var sourceProject = state.SourceProject;
            var sourceFileSystemProvider = providerService.GetProvider(sourceProject, data.GetText());
            string baseContainerNodeID;

            // The source base container is the parent of the first file ID, or the data object's
            // directory name when the payload has no file list.
            if (data.GetFiles() != null)
                baseContainerNodeID = sourceFileSystemProvider.GetParentNodeID(data.GetFiles()[0]);
            else
                baseContainerNodeID = data.GetDataObject().GetDirectoryName();

            // A Move into the folder the items already live in is a no-op: the payload is disposed
            // and nothing runs.
            if (bulkOperationType == UniformBulkOperationType.Move && sourceFileSystemProvider.CompareNodesByID(baseContainerNodeID, targetNodeId, IDComparisonType.Normalized))
            {
                data.Dispose();

                return;
            }

            // Without a file list, the source files are retrieved with default options. Source
            // containers are validated, and name conflicts produce duplicates.
            var parameters = new UniformBulkCopyOrMoveParameters
            {
                OperationType = bulkOperationType,
                SourceProject = sourceProject,
                SourceServiceName = data.GetText(),
                TargetProject = targetProject,
                TargetServiceName = targetServiceName,
                SourceBaseContainerNodeID = baseContainerNodeID,
                TargetBaseContainerNodeID = targetNodeId,
                SourceFilesNodeIDsHint = data.GetFiles(),
                NodeSizesBySourceID = data.GetFileSizes(),
                SourceFilesRetrievalOptions = data.GetFiles() == null ? FileSystemChildNodeRetrievalOptions.Default : null,
                ValidateSourceItemsBaseContainer = true,
                MakeDuplicatesWhenConflict = true
            };

            Dispatcher.Invoke(new Action<UniformBulkCopyOrMoveParameters>(state.Execute), parameters);
        }

        /// <summary>
        /// Forwards to the overload that also takes the local file system's project ID.
        /// </summary>
        bool CanTransferBetweenProjects(IProject project, IProject otherProject, FilesDragAndDropData data)
        {
            return CanTransferBetweenProjects(project, otherProject, ((IFileSystemProvider)localFileSystem).Project.ID, data);
        }

        #endregion

        #endregion

        #endregion
    }
}
