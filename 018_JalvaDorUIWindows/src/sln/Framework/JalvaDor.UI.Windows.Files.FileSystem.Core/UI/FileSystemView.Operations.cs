/*
 * Implements the file view's menu commands and the file operations they start: open, navigate up,
 * delete, rename, new folder, copy or move, and upload or download against the local file system.
 * InitializeMenuCommands and InitializeSortMenu build the command objects and groups and wire
 * their Executed or IsCheckedChanged events. The Show…UI methods check the matching Can… property,
 * gather IDs from the file list and this view's FileSystemProvider, and pass a parameter object to
 * fileOperationsService. Their completion delegates capture selection or operation state from
 * before the call. The anchorNode shown in the list is left out of item counts and downloads.
 */
namespace Dialogs
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
    using JalvaDor.Contracts.Files.FileSystem.Provider;
    using JalvaDor.Contracts.Files.FileSystem.UI;
    using JalvaDor.Contracts.Shell.KeyGesture;
    using JalvaDor.Contracts.Shell.Menu;
    using JalvaDor.UI.Windows.Utilities.Win32;
    using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
    using JalvaDor.Windows.Contracts.UI.MessageBox;

    internal sealed partial class FileSystemView
    {
        /// <summary>
        /// Builds the command objects once and sorts them into five groups whose Priority values
        /// are 0 (edit), 10 (new), 20 (clipboard), 30 (view) and 40 (sort). Each command keeps a
        /// primary KeyGesture and optional AlternativeKeyGestures, all read from ResourceStrings.
        /// The same objects are stored in fields and referenced by the groups, so a handler
        /// subscribed after a command joins its group still takes effect.
        /// </summary>
        private void InitializeMenuCommands()
        {
            clipboardGroup = new MenuItemGroup
            {
                Priority = 20,
            };

            // Handlers are attached right after each command is created. Each Executed event leads
            // to one of the On…CommandExecuted methods.
            openCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711087998),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711087883),
                    Modifiers = ResourceStrings.GetString(1711087875),
                },
            };

            openCommand.Executed += OnOpenCommandExecuted;

            openInNewWindowCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711087889),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711083329),
                    Modifiers = ResourceStrings.GetString(1711087875),
                },
                AlternativeKeyGestures = new KeyGestureInfo[]
                {
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711087917),
                        Modifiers = ResourceStrings.GetString(1711087875),
                    },
                },
            };

            openInNewWindowCommand.Executed += OnOpenInNewWindowCommandExecuted;

            copyCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711087928),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711087927),
                    Modifiers = ResourceStrings.GetString(1711087875),
                },
                AlternativeKeyGestures = new KeyGestureInfo[]
                {
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711087917),
                        Modifiers = ResourceStrings.GetString(1711088079),
                    },
                },
            };

            copyCommand.Executed += OnCopyCommandExecuted;


            clipboardGroup.ItemCommands = new MenuItemCommand[]
            {
                openCommand,
                openInNewWindowCommand,
                copyCommand,
            };

            editGroup = new MenuItemGroup
            {
                Priority = 0,
            };

            // cutCommand is the only command here marked IsDefault, and it is the sole member of
            // editGroup, which has the lowest Priority.
            cutCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711088091),
                IsDefault = true,
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711088084)
                },
                AlternativeKeyGestures = new KeyGestureInfo[]
                {
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711088096),
                        Modifiers = ResourceStrings.GetString(1711087875),
                    },
                },
            };

            cutCommand.Executed += OnCutCommandExecuted;

            editGroup.ItemCommands = new MenuItemCommand[]
            {
                cutCommand,
            };

            deleteCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711088113),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711088001),
                },
                AlternativeKeyGestures = new KeyGestureInfo[]
                {
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711088024),
                        Modifiers = ResourceStrings.GetString(1711088079),
                    },
                },
            };

            deleteCommand.Executed += OnDeleteCommandExecuted;

            // The same resource ID gives both the Text and the primary Key. The alternatives
            // combine that key and a second key with and without a modifier.
            renameCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711084846),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711084846),
                },
                AlternativeKeyGestures = new KeyGestureInfo[]
                {
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711084846),
                        Modifiers = ResourceStrings.GetString(1711088079),
                    },
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711088019),
                    },
                    new KeyGestureInfo
                    {
                        Key = ResourceStrings.GetString(1711088019),
                        Modifiers = ResourceStrings.GetString(1711088079),
                    },
                },
            };

            renameCommand.Executed += OnRenameCommandExecuted;

            openItemCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711086074),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711088042),
                },
            };

            newGroup = new MenuItemGroup
            {
                Priority = 10,
            };

            newGroup.ItemCommands = new MenuItemCommand[]
            {
                deleteCommand,
                renameCommand,
                openItemCommand,
            };

            // Subscribing here, after newGroup.ItemCommands is assigned, is enough, because the
            // group holds this same instance.
            openItemCommand.Executed += OnOpenItemCommandExecuted;

            viewGroup = new MenuItemGroup
            {
                Priority = 30,
            };

            // newFolderCommand is created with no Text and no KeyGesture. Only its Executed
            // handler is set here.
            newFolderCommand = new MenuItemCommand();

            newFolderCommand.Executed += OnNewFolderCommandExecuted;

            viewGroup.ItemCommands = new MenuItemCommand[]
            {
                newFolderCommand,
            };

            refreshCommand = new MenuItemCommand
            {
                Text = ResourceStrings.GetString(1711088037),
                KeyGesture = new KeyGestureInfo
                {
                    Key = ResourceStrings.GetString(1711088052),
                },
            };

            refreshCommand.Executed += OnRefreshCommandExecuted;

            sortGroup = new MenuItemGroup
            {
                Priority = 40,
            };

            sortGroup.ItemCommands = new MenuItemCommand[]
            {
                refreshCommand,
            };
        }

        /// <summary>
        /// Builds the checkable sort submenu once. A non-null selectionGroup is the marker that it
        /// already exists, so later calls return without making duplicate commands or handlers.
        /// </summary>
        private void InitializeSortMenu()
        {
            if (selectionGroup != null)
            {
                return;
            }

            // The three sort-field commands map to SortField.Name, DateModified and Size in
            // UpdateSortMenuChecks. Each one reports its own IsCheckedChanged event.
            sortByNameCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711088315), IsCheckable = true };
            sortByNameCommand.IsCheckedChanged += OnSortByNameCheckedChanged;
            sortByDateCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711089231), IsCheckable = true };
            sortByDateCommand.IsCheckedChanged += OnSortByDateCheckedChanged;
            sortBySizeCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711088369), IsCheckable = true };
            sortBySizeCommand.IsCheckedChanged += OnSortBySizeCheckedChanged;

            sortOptionsGroup = new MenuItemGroup()
            {
                ItemCommands = new MenuItemCommand[]
                {
                    sortByNameCommand,
                    sortByDateCommand,
                    sortBySizeCommand,
                },
            };

            // These two checkable commands form the second child group. Their handlers are
            // OnSortAscendingCheckedChanged and OnSortDescendingCheckedChanged, and
            // UpdateSortMenuChecks always sets them to opposite states.
            propertiesCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711089235), IsCheckable = true };
            propertiesCommand.IsCheckedChanged += OnSortAscendingCheckedChanged;
            selectAllCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711089251), IsCheckable = true };
            selectAllCommand.IsCheckedChanged += OnSortDescendingCheckedChanged;
            selectionGroup = new MenuItemGroup()
            {
                ItemCommands = new MenuItemCommand[]
                {
                    propertiesCommand,
                    selectAllCommand,
                },
            };


            // showHiddenCommand is the parent entry in the menu. Both groups above become its
            // ChildItems, and contextMenuGroup (Priority 5) exposes it.
            showHiddenCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711089266) };
            showHiddenCommand.ChildItems = new MenuItemGroup[]
            {
                sortOptionsGroup,
                selectionGroup,
            };

            contextMenuGroup = new MenuItemGroup
            {
                Priority = 5,
                ItemCommands = new MenuItemCommand[] { showHiddenCommand },
            };
        }

        /// <summary>
        /// Syncs the check marks with workQueue's current column and selection state. isMenuBuilt
        /// stays true while the IsChecked values change, so any DispatchSortCriteriaChange call
        /// made during this time returns early. The finally block clears the flag even if building
        /// or reading the state throws.
        /// </summary>
        private void UpdateSortMenuChecks()
        {
            isMenuBuilt = true;
            try
            {
                InitializeSortMenu();


                // Column Ordering
                sortByNameCommand.IsChecked = workQueue.Column == SortField.Name;
                sortByDateCommand.IsChecked = workQueue.Column == SortField.DateModified;
                sortBySizeCommand.IsChecked = workQueue.Column == SortField.Size;

                // Column Order
                propertiesCommand.IsChecked = workQueue.IsSelected();
                // For example, if IsSelected() returns true, propertiesCommand is checked and
                // selectAllCommand is unchecked.
                selectAllCommand.IsChecked = !workQueue.IsSelected();
            }
            finally
            {
                isMenuBuilt = false;
            }
        }

        /// <summary>
        /// Ignores requests made while UpdateSortMenuChecks is setting checks. Otherwise it queues
        /// SetSortCriteria on the Dispatcher with BeginInvoke, so the sort runs later and not
        /// inside the current event.
        /// </summary>
        private void DispatchSortCriteriaChange(ColumnSelection criteria)
        {
            if (isMenuBuilt)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() => SetSortCriteria(criteria)), Array.Empty<object>());
        }

        private void ActivateUI()
        {
            propertyEditorService.BringUIToFront();
        }

        /// <summary>
        /// Returns false while the view is suppressed, even when exactly one ID is selected.
        /// </summary>
        public bool IsSingleNodeSelected()
        {
            if (IsSuppressed())
            {
                return false;
            }

            return (SelectedNodeIDs.Length == 1);
        }

        /// <summary>
        /// Moves the view up one level from the focused node. It returns without change if nothing
        /// focused is an IFileSystemNode.
        /// </summary>
        private void NavigateToParentFolder()
        {
            var fileNode = GetFocusedItem() as IFileSystemNode;
            if (fileNode == null)
            {
                return;
            }

            // The snapshot names the focused node so UpdateFilter can act on it before the
            // location changes.
            var selectionSnapshot = new SelectionSnapshot();
            selectionSnapshot.SelectedIDs = new[] { fileNode.ID };

            UpdateFilter(selectionSnapshot);

            string parentNodeID = this.FileSystemProvider.GetParentNodeID(fileNode.ID);
            // If the parent, compared in normalized form, is already the current location, only
            // the search filter is cleared and CurrentLocationID is left as it is.
            if (this.FileSystemProvider.CompareNodesByID(CurrentLocationID, parentNodeID, IDComparisonType.Normalized))
            {
                SetSearchFilter(null);
                return;
            }

            CurrentLocationID = parentNodeID;
        }

        /// <summary>
        /// Returns the list's SelectedItem. It is null when nothing is selected, so callers cast it
        /// with "as" and check for null.
        /// </summary>
        private object GetFocusedItem()
        {
            object target = GetFileList().SelectedItem;
            if ((target == null) || (!GetFileList().SelectedItems.Contains(target)))
            {
                target = GetFileList().SelectedItem;
            }

            return target;
        }

        /// <summary>
        /// Containers are navigated into. Any other node is opened through fileOpeningService with
        /// this view's provider.
        /// </summary>
        private void OpenSelectedItem()
        {
            var fileNode = GetFocusedItem() as IFileSystemNode;
            if (fileNode == null)
            {
                return;
            }

            if (fileNode.NodeType == FileSystemNodeType.Container)
            {
                NavigateToSelectedNode();
                return;
            }

            try
            {
                fileOpeningService.OpenFile(this.FileSystemProvider, fileNode.ID);
            }
            catch (Exception ex)
            {
                // Exceptions from opening are caught and shown as an error message box owned by
                // this view's window, using the exception's Message as the text.
                messageBoxService.Show(Window.GetWindow(this),
                    ex.Message,
                    ResourceStrings.GetString(1711089152),
                    MessageBoxUIButton.OK,
                    MessageBoxUIImage.Error);
            }
        }

        public bool HasValidProject()
        {
            return ProjectValidation.IsProjectValid(this.FileSystemProvider.Project);
        }

        /// <summary>
        /// Uses recycle-bin deletion only when contextInfoProvider reports it is supported.
        /// Otherwise items are deleted directly.
        /// </summary>
        public void ShowDeletionUIForSelectedItems()
        {
            ShowDeleteUIWithOptions(contextInfoProvider.IsRecycleBinSupported);
        }

        /// <summary>
        /// Captures the neighbouring selection before the dialog runs, so DeletionUI_Completion can
        /// refocus an item that survives the delete.
        /// </summary>
        private void ShowDeleteUIWithOptions(bool deleteToRecycleBin)
        {
            if (!CanDeleteSelectedItems)
            {
                return;
            }

            // With a null argument, GetAdjacentSelectionInfo returns null when the selection has
            // no neighbour above or below.
            SelectionSnapshot focusSnapshot = GetAdjacentSelectionInfo((IEnumerable)null);

            int totalItems = GetFileList().Items.Count;
            if (anchorNode != null)
            {
                // Removing the overflow node that appears at the top of any list for up navigation.
                totalItems--;
            }

            var selectedNodeIDs = SelectedNodeIDs;

            // For example, 11 list items with an anchor node give totalItems = 10. Selecting those
            // 10 sets deleteAllItems to true.
            var deleteAllItems = selectedNodeIDs.Length == totalItems;
            // DoNotRaiseRefreshContainerEvent is set, so refreshing after the delete is left to
            // the completion delegate. UIDelayAllowed depends on whether long-running operations
            // are enabled for the project.
            var args = new DeleteUIParameters
            {
                Project = this.FileSystemProvider.Project,
                ServiceName = this.FileSystemProvider.ServiceName,
                Owner = Window.GetWindow(this),
                FileNodeIDs = selectedNodeIDs,
                DoNotRaiseRefreshContainerEvent = true,
                DeleteToRecycleBin = deleteToRecycleBin,
                UIDelayAllowed = IsLongRunningOperationEnabled(this.FileSystemProvider.Project),
                CompletionDelegate = a => DeletionUI_Completion(a, focusSnapshot)
            };

            // The annotation is added only for a partial delete. Deleting every listed item sends
            // no annotation.
            if (!deleteAllItems)
            {
                args.Annotations.SetAnnotation(ResourceStrings.GetString(1711089195), ResourceStrings.GetString(1711089358));
            }

            fileOperationsService.Value.ShowDeleteUI(args);

            SetFocusOnOpenedContainer();
        }

        /// <summary>
        /// Chooses the item to select after the current selection goes away. The item after the
        /// later of the first and last selected nodes is preferred, and the item before the first
        /// selected node is the fallback.
        /// </summary>
        private SelectionSnapshot GetAdjacentSelectionInfo(IEnumerable selectedItems)
        {
            int index = -1;
            string nextSelectedItemID = null;

            var nodes = SelectedNodes;
            int firstSelectedItemsIndex = GetFileList().Items.IndexOf(nodes.First());
            int lastSelectedItemsIndex = GetFileList().Items.IndexOf(nodes.Last());
            int maximumSelectedItemsIndex = Math.Max(firstSelectedItemsIndex, lastSelectedItemsIndex);

            // Example with items 0–5 and selected nodes at 2 and 4: the maximum is 4, and 5 < 6,
            // so item 5 becomes the alternate with StartIndex 4.
            if (maximumSelectedItemsIndex + 1 < GetFileList().Items.Count)
            {
                index = maximumSelectedItemsIndex;
                nextSelectedItemID = ((IFileSystemNode)GetFileList().Items[maximumSelectedItemsIndex + 1]).ID;
            }
            else
            {
                // Reached when the selection touches the end of the list. Example: a selection at
                // index 5 of 6 items gives the item at index 4 as the alternate, with StartIndex
                // 5.
                int minimumSelectedItemsIndex = GetFileList().Items.IndexOf(nodes.First());
                if (minimumSelectedItemsIndex - 1 >= 0)
                {
                    index = minimumSelectedItemsIndex;
                    nextSelectedItemID = ((IFileSystemNode)GetFileList().Items[minimumSelectedItemsIndex - 1]).ID;
                }
            }

            // The ID array is built lazily, only when a snapshot is actually returned.
            var currentlySelectedIDs = new Lazy<string[]>(() => nodes.Select(obj => obj.ID).ToArray());

            if (nextSelectedItemID != null)
            {
                SelectionSnapshot selectNextItemArguments = new SelectionSnapshot();
                selectNextItemArguments.SelectedIDs = currentlySelectedIDs.Value;
                selectNextItemArguments.AlternateIDs = new[] { nextSelectedItemID };
                selectNextItemArguments.StartIndex = index;
                return selectNextItemArguments;
            }
            else if (selectedItems != null)
            {
                SelectionSnapshot selectNextItemArguments = new SelectionSnapshot();
                selectNextItemArguments.SelectedIDs = currentlySelectedIDs.Value;
                return selectNextItemArguments;
            }

            return null;
        }

        /// <summary>
        /// Copies or moves the selection of another view (args.Source) into this view's current
        /// location. The source's CanCopySelectedItems or CanMoveSelectedItems is checked depending
        /// on OperationType.
        /// </summary>
        public void ShowCopyOrMoveUIForSelectedItems(FileSystemUICopyOrMoveParameters args)
        {
            var source = args.Source;

            if (args.OperationType == UniformBulkOperationType.Copy)
            {
                if (!source.CanCopySelectedItems)
                {
                    return;
                }
            }
            else
            {
                if (!source.CanMoveSelectedItems)
                {
                    return;
                }
            }

            string[] selectedNodeIDs = source.SelectedNodeIDs;
            // A null or empty selection ends the call before any dialog is shown.
            if ((selectedNodeIDs == null) || (selectedNodeIDs.Length == 0))
            {
                return;
            }

            UniformBulkCopyOrMoveParameters copyOrMoveOperationParams =
                new UniformBulkCopyOrMoveParameters
                {
                    OperationType = args.OperationType,
                    SourceProject = source.FileSystemProvider.Project,
                    SourceServiceName = source.FileSystemProvider.ServiceName,
                    TargetProject = this.FileSystemProvider.Project,
                    TargetServiceName = this.FileSystemProvider.ServiceName,
                    SourceBaseContainerNodeID = source.CurrentLocationID,
                    TargetBaseContainerNodeID = CurrentLocationID,
                    SourceFilesNodeIDsHint = selectedNodeIDs,
                    NodeSizesBySourceID = args.NodeSizesBySourceID,
                };

            // Both the project ID and the normalized container ID must match for the source and
            // target to count as the same container.
            bool sameContainers =
                this.FileSystemProvider.Project.ID.Equals(source.FileSystemProvider.Project.ID) &&
                this.FileSystemProvider.CompareNodesByID(CurrentLocationID, source.CurrentLocationID, IDComparisonType.Normalized);
            if (sameContainers)
            {
                // The key is added with a null value, so its presence alone marks a copy or move
                // within one container.
                copyOrMoveOperationParams.Annotations[ResourceStrings.GetString(1711086828)] = null;
            }

            // Rename hints are copied into the operation's own dictionary entry by entry.
            // Duplicate keys keep the last value.
            if (args.NewNodeNamesBySourceID != null)
            {
                foreach (var kvp in args.NewNodeNamesBySourceID)
                {
                    copyOrMoveOperationParams.NewNodeNamesBySourceID[kvp.Key] = kvp.Value;
                }
            }

            fileOperationsService.Value.ShowCopyOrMoveUI(new CopyOrMoveUIParameters
            {
                OperationParameters = copyOrMoveOperationParams,
                StartWithoutDialog = args.StartWithoutDialog,
                Owner = Window.GetWindow(this),
                UIDelayAllowed = CanTransferBetweenProjects(source.FileSystemProvider.Project, this.FileSystemProvider.Project, null),
                CompletionDelegate = a => CopyOrMoveUI_Completion(a, copyOrMoveOperationParams)
            });

            SetFocusOnOpenedContainer();
        }

        /// <summary>
        /// Asks contextInfoProvider for candidate names for attempts 1 to maximumAttempts. It
        /// returns the first name whose container ID and file ID both differ from every node
        /// currently listed, or null if no candidate qualifies.
        /// </summary>
        private string FindUniqueContainerName(string parentNodeID, uint maximumAttempts)
        {
            IFileSystemProvider provider = this.FileSystemProvider;

            // Collisions are checked only against the items currently listed in the view, using
            // normalized ID comparison.
            string[] existingNodeIDs = GetFileList().Items
                .OfType<IFileSystemNode>()
                .Select(item => item.ID)
                .ToArray();

            string parentPath = provider.GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;

            string uniqueName = null;
            for (uint attempt = 1; attempt <= maximumAttempts; attempt++)
            {
                string candidateName = contextInfoProvider.GetNewContainerName(parentNodeID, attempt);
                // A null or empty candidate ends the search early, which leaves the result null.
                if (string.IsNullOrEmpty(candidateName))
                {
                    break;
                }

                string candidatePath = provider.GetAbsolutePathFromRelativePath(parentPath, candidateName);

                string containerNodeID = provider.GetNodeIDFromPath(candidatePath, FileSystemNodeType.Container);
                // A name already used by a folder is skipped. It is accepted only if no listed
                // file uses the same path either.
                if (provider.ContainsNodeID(existingNodeIDs, containerNodeID, IDComparisonType.Normalized))
                {
                    continue;
                }

                string fileNodeID = provider.GetNodeIDFromPath(candidatePath, FileSystemNodeType.File);
                if (!provider.ContainsNodeID(existingNodeIDs, fileNodeID, IDComparisonType.Normalized))
                {
                    uniqueName = candidateName;
                    break;
                }
            }

            return uniqueName;
        }

        public void ShowDirectoryCreationUI()
        {
            if (!CanCreateDirectory)
            {
                return;
            }

            // Tries up to 100 candidate names. If none is free, SuggestedName is null and the
            // dialog still opens, because StartWithoutDialog is false.
            string newDirectoryName = FindUniqueContainerName(CurrentLocationID, 100);
            fileOperationsService.Value.ShowCreateDirectoryUI(new CreateDirectoryUIParameters
            {
                Owner = Window.GetWindow(this),
                ParentDirectoryID = CurrentLocationID,
                SuggestedName = newDirectoryName,
                Project = this.FileSystemProvider.Project,
                ServiceName = this.FileSystemProvider.ServiceName,
                StartWithoutDialog = false,
                CompletionDelegate = directoryName => DirectoryCreationUI_Completion(directoryName)
            });

            SetFocusOnOpenedContainer();
        }

        /// <summary>
        /// Renames the focused item and passes its ID to RenamingUI_Completion. The ID is captured
        /// before the dialog opens.
        /// </summary>
        public void ShowRenameUIForSelectedItem()
        {
            if (!CanRenameSelectedItem)
            {
                return;
            }

            var indirectlyOpenedNode = GetFocusedItem() as IFileSystemNode;
            if (indirectlyOpenedNode == null)
            {
                return;
            }

            // SuppressFileSystemEvents is set for the rename, and UIDelayAllowed follows the
            // project's long-running-operation setting.
            fileOperationsService.Value.ShowRenameUI(
                new RenameUIParameters
                {

                    Owner = Window.GetWindow(this),
                    ExistingFileNodeID = indirectlyOpenedNode.ID,
                    Project = this.FileSystemProvider.Project,
                    ServiceName = this.FileSystemProvider.ServiceName,
                    StartWithoutDialog = false,
                    SuppressFileSystemEvents = true,
                    UIDelayAllowed = IsLongRunningOperationEnabled(this.FileSystemProvider.Project),
                    CompletionDelegate = args => RenamingUI_Completion(args, indirectlyOpenedNode.ID)
                });

            SetFocusOnOpenedContainer();
        }

        /// <summary>
        /// Returns the chosen folder path, or null if the dialog is cancelled. Windows versions
        /// with major number below 6 use the WinForms FolderBrowserDialog with the title as its
        /// description. Later versions use OpenFolderDialog, which is given no title here.
        /// </summary>
        private string BrowseForFolder(string title)
        {
            string outFolder;
            if (Environment.OSVersion.Version.Major < 6)
            {
                System.Windows.Forms.FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog();
                browser.Description = title;
                DialogResult result = browser.ShowDialog(Win32Utilities.GetIWin32Window(this));
                if (result != DialogResult.OK)
                {
                    return null;
                }

                outFolder = browser.SelectedPath;
            }
            else
            {
                JalvaDor.UI.Windows.Presentation.StandardDialogs.OpenFolderDialog folderDlg = new JalvaDor.UI.Windows.Presentation.StandardDialogs.OpenFolderDialog();
                DialogResult result = folderDlg.ShowDialog(Win32Utilities.GetIWin32Window(this));
                if (result != DialogResult.OK)
                {
                    return null;
                }

                outFolder = folderDlg.Folder;
            }

            return outFolder;
        }

        /// <summary>
        /// Copies the selected items from this provider into a local folder the user picks. The
        /// copy starts at once (StartWithoutDialog) and has no completion delegate.
        /// </summary>
        public void ShowDownloadUIForSelectedItems()
        {
            if (!CanCopySelectedItems)
            {
                return;
            }

            IList selectedItems = GetFileList().SelectedItems;
            // The anchor node is removed from the list's SelectedItems collection itself before
            // IDs are collected, so it is never part of the download.
            if ((anchorNode != null) && selectedItems.Contains(anchorNode))
            {
                selectedItems.Remove(anchorNode);
            }

            string[] nodeIDsToDownload = selectedItems.Cast<IFileSystemNode>().Select(node => node.ID).ToArray();

            string selectedFolder = BrowseForFolder(ResourceStrings.GetString(1711089360));
            if (selectedFolder == null)
            {
                return;
            }

            IFileSystemProvider localProvider = localFileSystem;

            // The chosen path is turned into a container node ID in localFileSystem, which is the
            // target provider.
            string selectedFolderNodeID = localProvider.GetNodeIDFromPath(selectedFolder, FileSystemNodeType.Container);

            UniformBulkCopyOrMoveParameters downloadQueueOperationParams =
                new UniformBulkCopyOrMoveParameters
                {
                    OperationType = UniformBulkOperationType.Copy,
                    SourceProject = this.FileSystemProvider.Project,
                    SourceServiceName = this.FileSystemProvider.ServiceName,
                    TargetProject = localProvider.Project,
                    TargetServiceName = localProvider.ServiceName,
                    SourceBaseContainerNodeID = CurrentLocationID,
                    TargetBaseContainerNodeID = selectedFolderNodeID,
                    SourceFilesNodeIDsHint = nodeIDsToDownload,
                };

            fileOperationsService.Value.ShowCopyOrMoveUI(new CopyOrMoveUIParameters
            {
                UITitleOverride = ResourceStrings.GetString(1711089310),
                OperationParameters = downloadQueueOperationParams,
                StartWithoutDialog = true,
                UIDelayAllowed = CanTransferBetweenProjects(this.FileSystemProvider.Project, localProvider.Project, null),
                Owner = Window.GetWindow(this),
            });

            SetFocusOnOpenedContainer();
        }

        /// <summary>
        /// Copies local paths into this view's current location. Paths are resolved as container
        /// IDs when the flag is true (folder upload) and as file IDs otherwise.
        /// </summary>
        private void ShowUploadUIForPaths(string[] pathsToItems, bool placeItemsInTheNextLevelOfTheFolderHierarchy)
        {
            IFileSystemProvider localProvider = localFileSystem;

            string[] thefirstpathsToItems = pathsToItems.Select(obj => localProvider.GetNodeIDFromPath(obj, placeItemsInTheNextLevelOfTheFolderHierarchy ? FileSystemNodeType.Container : FileSystemNodeType.File)).ToArray();

            // The parent of the first path is used as the source base container, so every path is
            // expected to share that parent. pathsToItems must hold at least one entry.
            string selectedFolderNodeID = localProvider.GetParentNodeID(thefirstpathsToItems[0]);

            UniformBulkCopyOrMoveParameters uploadQueueOperationParams =
                new UniformBulkCopyOrMoveParameters
                {
                    OperationType = UniformBulkOperationType.Copy,
                    SourceProject = localProvider.Project,
                    SourceServiceName = localProvider.ServiceName,
                    TargetProject = this.FileSystemProvider.Project,
                    TargetServiceName = this.FileSystemProvider.ServiceName,
                    SourceBaseContainerNodeID = selectedFolderNodeID,
                    TargetBaseContainerNodeID = CurrentLocationID,
                    SourceFilesNodeIDsHint = thefirstpathsToItems,
                };

            // The flag is passed to UploadUI_Completion so it knows whether a folder or files were
            // uploaded.
            fileOperationsService.Value.ShowCopyOrMoveUI(new CopyOrMoveUIParameters
            {
                UITitleOverride = ResourceStrings.GetString(1711089312),
                OperationParameters = uploadQueueOperationParams,
                StartWithoutDialog = true,
                Owner = Window.GetWindow(this),
                UIDelayAllowed = CanTransferBetweenProjects(localProvider.Project, this.FileSystemProvider.Project, null),
                CompletionDelegate = args => UploadUI_Completion(args, placeItemsInTheNextLevelOfTheFolderHierarchy)
            });

            SetFocusOnOpenedContainer();
        }

        public void ShowUploadFolderUI()
        {
            var dialog = BrowseForFolder(ResourceStrings.GetString(1711089328));
            if (dialog == null)
                return;

            ShowUploadUIForPaths(new string[] { dialog }, true);
        }

        /// <summary>
        /// Lets the user pick several files. Nothing is uploaded unless ShowDialog returns true.
        /// </summary>
        public void ShowUploadFileUI()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true,
            };

            if ((bool)!dialog.ShowDialog(Window.GetWindow(this)))
            {
                return;
            }

            ShowUploadUIForPaths(dialog.FileNames, false);
        }

        /// <summary>
        /// True only when an anchor node exists and a selected item has the same ID, compared with
        /// ordinal string equality.
        /// </summary>
        private bool ContainsPlaceholderItem()
        {
            if (anchorNode == null)
            {
                return false;
            }

            var indirectlyOpenedNode =
                GetFileList().SelectedItems.Cast<IFileSystemNode>().FirstOrDefault(obj => obj.ID == anchorNode.ID);

            return indirectlyOpenedNode != null;
        }

        /// <summary>
        /// Determines whether the currently selected items can be deleted.
        /// </summary>
        /// <returns>
        /// The value <c>true</c> if the currently selected items can be deleted; otherwise, <c>false</c>.
        /// </returns>
        public bool CanDeleteSelectedItems
        {
            get
            {
                // All three properties fail in the same order: suppressed view, null
                // clipboardItems, isDisabled. CanDeleteSelectedItems and CanRenameSelectedItem
                // then also require a non-empty selection.
                if (IsSuppressed())
                {
                    return false;
                }

                if (clipboardItems == null)
                {
                    return false;
                }

                if (isDisabled)
                {
                    return false;
                }

                if (this.SelectedNodeIDs.Length == 0)
                {
                    return false;
                }

                // Permission is checked on the current container, not on each selected node.
                return contextInfoProvider.CanDeleteChildren(CurrentLocationID);
            }
        }

        /// <summary>
        /// Determines whether the currently selected item can be renamed.
        /// </summary>
        /// <returns>
        /// The value <c>true</c> if the currently selected item can be renamed; otherwise, <c>false</c>.
        /// </returns>
        public bool CanRenameSelectedItem
        {
            get
            {
                if (IsSuppressed())
                {
                    return false;
                }

                if (clipboardItems == null)
                {
                    return false;
                }

                if (isDisabled)
                {
                    return false;
                }

                if (this.SelectedNodeIDs.Length == 0)
                {
                    return false;
                }

                // Only the first selected ID is checked, so a multiple selection is judged by its
                // first item.
                return contextInfoProvider.CanRename(this.SelectedNodeIDs[0]);
            }
        }

        /// <summary>
        /// Determines whether a directory can be created in the current location.
        /// </summary>
        /// <returns>
        /// The value <c>true</c> if a directory can be created; otherwise, <c>false</c>.
        /// </returns>
        public bool CanCreateDirectory
        {
            get
            {
                if (IsSuppressed() || (clipboardItems == null) || isDisabled)
                {
                    return false;
                }

                // Creating a directory is refused while a search filter is active, even if the
                // container allows it.
                if (GetSearchFilter() != null)
                {
                    return false;
                }

                return contextInfoProvider.CanCreateChildDirectory(CurrentLocationID);
            }
        }
    }
}
