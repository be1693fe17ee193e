// FileSystemView members that the first commit's pieces call or hook and no piece holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.UI.Windows.Files.FileSystem;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;

namespace Dialogs
{
    partial class FileSystemView
    {
        private bool isSuppressed;
        private MenuItemCommand openItemCommand;

        #region Command states

        /// <summary>Tells the shell that the states of the view's commands may have changed.</summary>
        private void UpdateCommandStates()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnStatusTimerTick(object sender, EventArgs e)
        {
            statusTimer.Stop();
        }

        private void OnAppClickActivated()
        {
            isInitializing = false;
            isRefreshing = false;
        }

        private void OnRecentLocationsChanged(object sender, FileSystemRecentLocationsChangedEventArgs e)
        {
            UpdateCommandStates();
        }

        #endregion

        #region Loading

        private void DisplayEmptyState()
        {
            clipboardItems = null;
            GetFileList().SetItemsSource(null);
            locationPanel.Visibility = Visibility.Collapsed;
            titleTextBlock.Visibility = Visibility.Collapsed;
            statusTextBlock.Text = GetEmptyStateMessage();
            statusTextBlock.Visibility = Visibility.Visible;
        }

        private void ShowLoadingIndicator()
        {
            locationPanel.Visibility = Visibility.Collapsed;
            titleTextBlock.Visibility = Visibility.Collapsed;
            searchPanel.Visibility = Visibility.Visible;
        }

        private FileSystemNode CreateViewNode(IFileSystemNode node)
        {
            return PopulateViewNode(new FileSystemNode(), node, true, ChangeKind.Created);
        }

        private FileSystemNode CreateAlternativeViewNode(IFileSystemNode node)
        {
            return node as FileSystemNode ?? CreateViewNode(node);
        }

        private FileSystemNode CreateHighlightedViewNode(Tuple<IFileSystemNode, TextHighlightSegment> match)
        {
            FileSystemNode node = CreateViewNode(match.Item1);
            node.IsSearchResult = true;
            node.SearchHighlightSegment = match.Item2;
            return node;
        }

        /// <summary>The nodes whose names match the search pattern (* and ? as wildcards), each with the matched part.</summary>
        private static IEnumerable<Tuple<IFileSystemNode, TextHighlightSegment>> MatchNodesByKeywords(IEnumerable<IFileSystemNode> nodes, string pattern)
        {
            var result = new HighlightedNodeSet(-2);
            result.nodesArgument = nodes;
            result.patternArgument = pattern;
            return result;
        }

        private sealed partial class HighlightedNodeSet
        {
            private int state;
            private int initialThreadId;
            private Tuple<IFileSystemNode, TextHighlightSegment> current;
            private IEnumerable<IFileSystemNode> nodes;
            public IEnumerable<IFileSystemNode> nodesArgument;
            private string pattern;
            public string patternArgument;
            private Regex regex;
            private IEnumerator<IFileSystemNode> nodeEnumerator;
        }

        /// <summary>Brings the state (cut, images) of nodes that newly joined the list in line with the rest.</summary>
        private void RefreshNodeStates(IEnumerable<IFileSystemNode> nodes)
        {
            if (cutHashCode == 0 || clipboardItems == null || clipboardItems.GetHashCode() != cutHashCode)
                return;
            UniformBulkOperationType operationType;
            FilesDragAndDropData data = GetPreparedDataForCopyCut(out operationType, true);
            if (data == null || data.GetFiles() == null || operationType != UniformBulkOperationType.Move)
                return;
            foreach (FileSystemNode node in nodes.OfType<FileSystemNode>())
                node.IsCut = FileSystemProvider.ContainsNodeID(data.GetFiles(), node.ID, IDComparisonType.Normalized);
        }

        #endregion

        #region Focus and highlights

        private void EnsureFocusedItemVisible()
        {
            object item = GetFileList().FocusedItem;
            if (item != null)
                GetFileList().ListView.ScrollIntoView(item);
        }

        private void FocusEmptyView()
        {
            GetFileList().GetItemsControl().Focus();
        }

        private void FocusEmptyViewLater()
        {
            if (IsLoaded)
                FocusEmptyView();
        }

        private void SetFocusOnOpenedContainer()
        {
            FocusItemsPanel(false);
        }

        private void ApplyInactiveHighlight(IEnumerable<IFileSystemNode> nodes, bool value)
        {
            foreach (FileSystemNode node in nodes.OfType<FileSystemNode>())
                node.IsInactiveHighlighted = value;
        }

        private void SetNodesContextMenuState(IEnumerable<IFileSystemNode> nodes, bool value)
        {
            foreach (FileSystemNode node in nodes.OfType<FileSystemNode>())
                node.IsContextMenuHighlighted = value;
        }

        #endregion

        #region Menu commands

        /// <summary>The key gestures of the view's commands (the menu the context menu shows), and the context menu key.</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || IsSuppressed() || FileSystemProvider == null || Breadcrumbs.IsKeyboardFocusWithin)
                return;
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Apps || (key == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift))
            {
                ShowContextMenu(false);
                e.Handled = true;
                return;
            }
            var gesture = new KeyGestureInfo
            {
                Key = key.ToString(),
                Modifiers = Keyboard.Modifiers == ModifierKeys.None ? null : Keyboard.Modifiers.ToString(),
            };
            if (menuService.Value.ExecuteMenuCommand(gesture, BuildContextMenuGroups(), CreateContextMenuCommandContext()))
                e.Handled = true;
        }

        private void OnOpenCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            CutToClipboard();
        }

        private void OnOpenInNewWindowCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            CopyToClipboard();
        }

        private void OnCopyCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            PasteFromClipboard();
        }

        private void OnCutCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            OpenSelectedItem();
        }

        private void OnDeleteCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            ShowRenameUIForSelectedItem();
        }

        private void OnRenameCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                ShowDeleteUIWithOptions(false);
            else
                ShowDeletionUIForSelectedItems();
        }

        private void OnOpenItemCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            ShowDirectoryCreationUI();
        }

        private void OnNewFolderCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            NavigateToParentFolder();
        }

        private void OnRefreshCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            ActivateUI();
        }

        private void OnSortByNameCheckedChanged(object sender, EventArgs e)
        {
            if (sortByNameCommand.IsChecked)
                DispatchSortCriteriaChange(new ColumnSelection(SortField.Name, workQueue.IsSelected()));
        }

        private void OnSortByDateCheckedChanged(object sender, EventArgs e)
        {
            if (sortByDateCommand.IsChecked)
                DispatchSortCriteriaChange(new ColumnSelection(SortField.DateModified, workQueue.IsSelected()));
        }

        private void OnSortBySizeCheckedChanged(object sender, EventArgs e)
        {
            if (sortBySizeCommand.IsChecked)
                DispatchSortCriteriaChange(new ColumnSelection(SortField.Size, workQueue.IsSelected()));
        }

        private void OnSortAscendingCheckedChanged(object sender, EventArgs e)
        {
            if (propertiesCommand.IsChecked)
                DispatchSortCriteriaChange(new ColumnSelection(workQueue.Column, true));
        }

        private void OnSortDescendingCheckedChanged(object sender, EventArgs e)
        {
            if (selectAllCommand.IsChecked)
                DispatchSortCriteriaChange(new ColumnSelection(workQueue.Column, false));
        }

        #endregion

        #region Operations

        private bool CanCopyNode(string nodeID)
        {
            return contextInfoProvider != null && contextInfoProvider.CanReadFrom(nodeID);
        }

        private bool CanMoveNode(string nodeID)
        {
            return CanCopyNode(nodeID);
        }

        /// <summary>Whether the window of an operation in the project may wait a moment before it shows (short operations then show none).</summary>
        private bool IsLongRunningOperationEnabled(IProject project)
        {
            return project != null;
        }

        /// <summary>Whether the window of a transfer may wait a moment before it shows: the transfer stays in one storage or on the local disk.</summary>
        internal static bool CanTransferBetweenProjects(IProject project, IProject otherProject, Guid localProjectID, FilesDragAndDropData data)
        {
            if (project == null || otherProject == null)
                return false;
            return project.ID == otherProject.ID || (project.ID == localProjectID && otherProject.ID == localProjectID);
        }

        private void DeletionUI_Completion(DeleteCompletionArguments args, SelectionSnapshot focusSnapshot)
        {
            if (!args.Succeeded && !args.OperationStarted)
                return;
            lastSelection = null;
            UpdateFilter(focusSnapshot);
            RefreshItems();
        }

        private void CopyOrMoveUI_Completion(CopyOrMoveCompletionArguments args, UniformBulkCopyOrMoveParameters parameters)
        {
            if (!args.Succeeded || FileSystemProvider == null || !FileSystemProvider.CompareNodesByID(parameters.TargetBaseContainerNodeID, CurrentLocationID, IDComparisonType.Normalized))
                return;
            SelectAfterRefresh(args.CreatedNodeIDs);
        }

        private void DirectoryCreationUI_Completion(CreateDirectoryCompletionArguments args)
        {
            if (args.Succeeded)
                SelectAfterRefresh(new[] { args.NewDirectoryID });
        }

        private void RenamingUI_Completion(RenameCompletionArguments args, string oldNodeID)
        {
            if (args.Succeeded)
                SelectAfterRefresh(new[] { args.NewFileNodeID ?? oldNodeID });
        }

        private void UploadUI_Completion(CopyOrMoveCompletionArguments args, bool placeItemsInTheNextLevelOfTheFolderHierarchy)
        {
            if (args.Succeeded)
                SelectAfterRefresh(args.CreatedNodeIDs);
        }

        private void SelectAfterRefresh(string[] nodeIDs)
        {
            lastSelection = null;
            if (nodeIDs != null && nodeIDs.Length > 0)
                UpdateFilter(new SelectionSnapshot { SelectedIDs = nodeIDs });
            RefreshItems();
        }

        #endregion

        #region Drag and drop

        private static DragDropEffects? ResolveDefaultDragEffect(IDataObject data)
        {
            if (!data.GetDataPresent(PreferredDropEffectFormat))
                return null;
            return GetPreferredDropEffect(data);
        }

        /// <summary>Removes the placeholder file of the view's own drag once the drag is over.</summary>
        private void HandleDragCompleted()
        {
            string path;
            lock (lockObject)
                path = dropTargetId;
            if (path == null || !File.Exists(path))
                return;
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>Highlights the listed container the dragged files would drop into (none: null).</summary>
        private void MarkTargetContainerItemThatLocalFilesAreDroppedInto(IFileSystemNode node)
        {
            var previous = hoveredNode as FileSystemNode;
            if (previous != null && previous != node)
                previous.IsDropHighlighted = false;
            hoveredNode = node;
            var current = node as FileSystemNode;
            if (current != null)
                current.IsDropHighlighted = true;
        }

        private IFileSystemNode GetProjectedTargetNode()
        {
            return hoveredNode;
        }

        /// <summary>Turns the local paths of a drop or paste into node IDs of the local disk.</summary>
        private sealed class DragSourceContext
        {
            public ILocalFileSystemProvider LocalFileSystem { get; set; }

            public string ConvertPath(string path)
            {
                return ((IFileSystemProvider)LocalFileSystem).GetNodeIDFromPath(path, Directory.Exists(path) ? FileSystemNodeType.Container : FileSystemNodeType.File);
            }
        }

        /// <summary>After the drag left the list: forgets the drag's data unless the same drag came back.</summary>
        private sealed class DropDispatchState
        {
            public FileSystemView Owner { get; set; }
            public IDataObject DataObject { get; set; }

            public void Dispatch()
            {
                if (DataObject == null || Owner.dataObject != DataObject)
                    return;
                if (Owner.dragDataCache != null)
                    Owner.dragDataCache.Dispose();
                Owner.dragDataCache = null;
                Owner.dataObject = null;
            }
        }

        /// <summary>A drop or paste into the view: starts the copy or move through the file operation windows.</summary>
        private sealed class BulkTransferState
        {
            public FileSystemView Owner { get; set; }
            public bool IsDragAndDrop { get; set; }
            public FilesDragAndDropData Data { get; set; }
            public IProject SourceProject { get; set; }
            public IProject TargetProject { get; set; }
            public IDataObject DataObject { get; set; }
            public UniformBulkOperationType OperationType { get; set; }
            public bool AllowTargetNodeIdSuggestion { get; set; }

            public void Execute(UniformBulkCopyOrMoveParameters parameters)
            {
                Owner.fileOperationsService.Value.ShowCopyOrMoveUI(new CopyOrMoveUIParameters
                {
                    OperationParameters = parameters,
                    StartWithoutDialog = true,
                    Owner = Window.GetWindow(Owner),
                    UIDelayAllowed = Owner.CanTransferBetweenProjects(SourceProject, TargetProject, Data),
                    CompletionDelegate = args =>
                    {
                        Data.Dispose();
                        Owner.CopyOrMoveUI_Completion(args, parameters);
                    }
                });
            }
        }

        #endregion
    }

    internal static class FileSystemProviderKeyExtensions
    {
        /// <summary>Whether two keys made by GetNodeIDComparisonKey name the same node.</summary>
        public static bool CompareNodeIDComparisonKeys(this IFileSystemProvider provider, string firstKey, string secondKey)
        {
            return string.CompareOrdinal(firstKey, secondKey) == 0;
        }
    }

    internal static class ProjectValidation
    {
        /// <summary>Whether the project is one a drag can move nodes of (a storage of the workspace).</summary>
        public static bool IsProjectValid(IProject project)
        {
            return project != null;
        }
    }
}
