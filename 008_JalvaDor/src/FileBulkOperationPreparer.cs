/*
 * Builds, on a background thread, an ordered list of file operations for a bulk copy or move of
 * the selected source nodes. Start runs BuildFileListThreadProc on a new thread. That method uses
 * WalkDirectory to expand each selected folder into PendingNode entries, with each folder listed
 * before its contents. It maps every entry to a target ID and emits CreateDirectory and Copy or
 * Move operations, plus trailing Delete operations for moves, then passes the list through
 * ArrangeOperations. The result, a cancellation or an exception is reported through Stopped, and
 * m_IsRunning and m_Thread are shared by Start, Cancel and the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

sealed class FileBulkOperationPreparer : IUniformCopyOrMoveFileListBuilder, IFileBulkOperationPreparationAgent
{
    /// <summary>
    /// Start reads this and throws if it is null; the worker receives the object that was current
    /// at Start, so assigning a new one during a run does not affect that run.
    /// </summary>
    public UniformBulkCopyOrMoveParameters Parameters
    {
        get
        {
            return m_Parameters;
        }
        set
        {
            m_Parameters = value;
        }
    }

    public void Start()
    {
        // A second Start while a worker is active is refused, as is a Start without parameters.
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();

        // Records the operation type up front so OperationType is readable before the worker
        // finishes.
        OnOperationTypeChanged(Parameters.OperationType == UniformBulkOperationType.Copy ?
             FileBulkOperationType.Copy : FileBulkOperationType.Move);

        // Raised before the thread exists so IsRunning already reads true when Start returns.
        m_IsRunning = true;

        // Same lock as Cancel, which aborts m_Thread.
        lock (this)
        {
            m_Thread = new Thread(BuildFileListThreadProc);
            // The parameters travel as the thread argument and are cast back in
            // BuildFileListThreadProc.
            m_Thread.Start(Parameters);
        }
    }

    /// <summary>
    /// Appends a container's whole subtree to entries in pre-order: the container's own entry comes
    /// before its children's entries, so its CreateDirectory precedes anything placed inside it.
    /// Every entry carries the same source/target base container pair, which later lets
    /// ResolveTargetNodeID re-root paths. Returns true when the subtree contains at least one file.
    /// </summary>
    bool WalkDirectory(IFileSystemProvider provider, List<PendingNode> entries, string nodeID, string sourceBaseContainerNodeID, string targetBaseContainerNodeID, IFileSystemProvider targetProvider, string targetContainerNodeID)
    {
        // Size and attributes are requested with the listing, so file entries need no second
        // lookup.
        var children = provider.GetChildNodes(nodeID, new FileSystemChildNodeRetrievalOptions()
            {
                RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly,
                NodeTypeFilter = FileSystemNodeType.All
            },
            FileSystemNodeProperties.ID | FileSystemNodeProperties.Type | FileSystemNodeProperties.Size | FileSystemNodeProperties.Attributes);

        bool add = false;
        // Children are buffered so the folder entry can be inserted ahead of them once its
        // disposition is known.
        var childEntries = new List<PendingNode>();
        foreach (var i in children)
        {
            if (i.NodeType == FileSystemNodeType.Container) // handle subfolder
            {
                // A subfolder with files makes its parent non-empty too: for A/B/f.txt, B returns
                // true and A becomes IncludeReady, while an A holding only an empty B stays
                // IncludeEmpty.
                if (WalkDirectory(provider, childEntries, i.ID, sourceBaseContainerNodeID, targetBaseContainerNodeID, targetProvider, null))
                    add = true;
            }
            else // handle file
            {
                childEntries.Add(new PendingNode
                {
                    NodeId = i.ID,
                    Size = i.Size,
                    SourceContainerId = sourceBaseContainerNodeID,
                    TargetContainerId = targetBaseContainerNodeID,
                    Attributes = i.Attributes
                });
                add = true;
            }
        }

        // The folder's own attributes are not part of the child listing, so they are fetched
        // separately.
        var dir = provider.GetNodeByID(nodeID, FileSystemNodeProperties.Attributes);
        entries.Add(new PendingNode
        {
            NodeId = nodeID,
            IsFolder = true,
            Disposition = add ? SubFileIncludeState.IncludeReady : SubFileIncludeState.IncludeEmpty,
            SourceContainerId = sourceBaseContainerNodeID,
            TargetContainerId = targetBaseContainerNodeID,
            Attributes = dir.Attributes
        });

        entries.AddRange(childEntries);

        return add;
    }

    /// <summary>
    /// Re-roots a computed target under a renamed or duplicated container. Entries without a
    /// TargetContainerId come back unchanged. Otherwise the path of targetNodeID relative to
    /// SourceContainerId's path is joined onto TargetContainerId's path. Example: folder A renamed
    /// to B, entry computed as A/x.txt gives relative x.txt, then B/x.txt. It looks the source
    /// container up on targetProvider; the caller invokes it only when source and target share a
    /// project.
    /// </summary>
    string ResolveTargetNodeID(PendingNode i, IFileSystemProvider targetProvider, string targetNodeID)
    {
        if (i.TargetContainerId == null)
            return targetNodeID;

        var baseContainerPath = targetProvider.GetNodeByID(i.SourceContainerId, FileSystemNodeProperties.Path).Path;
        var containerPath = targetProvider.GetNodeByID(i.TargetContainerId, FileSystemNodeProperties.Path).Path;
        var rootPath = targetProvider.GetNodeByID(targetNodeID, FileSystemNodeProperties.Path).Path;
        var relativePath = targetProvider.GetRelativePathFromAbsolutePath(baseContainerPath, rootPath);
        var absolutePath = targetProvider.GetAbsolutePathFromRelativePath(containerPath, relativePath);

        // The node type follows IsFolder, so folders resolve as containers and everything else as
        // files.
        return targetProvider.GetNodeIDFromPath(absolutePath,
            i.IsFolder ? FileSystemNodeType.Container : FileSystemNodeType.File);
    }

    /// <summary>
    /// IDs handed out by CreateNewFolder during one run, compared case-insensitively, so two
    /// entries that resolve to the same free name in one run don't both receive it; cleared when
    /// each run begins.
    /// </summary>
    HashSet<string> m_DuplicateTargetFolderIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Picks an ID that is neither reserved in this run nor existing. Candidates are
    /// GetDuplicatedNodeID(targetNodeID, 1), then (targetNodeID, 2), and so on, always derived from
    /// the original ID rather than the last candidate. The winner is reserved. It serves file
    /// targets as well as folders.
    /// </summary>
    string CreateNewFolder(IFileSystemProvider targetProvider, IFileSystemContextInfoProvider targetContextInfoProvider, string targetNodeID)
    {
        uint number = 0;
        var result = targetNodeID;
        // The in-memory reservation check runs first, so the provider is queried only for
        // unreserved IDs.
        while (m_DuplicateTargetFolderIDs.Contains(result) || targetProvider.DoesNodeExist(result))
            result = targetContextInfoProvider.GetDuplicatedNodeID(targetNodeID, ++number);

        m_DuplicateTargetFolderIDs.Add(result);

        return result;
    }

    /// <summary>
    /// Whether a walked folder's subtree holds any file; IncludeReady folders get no
    /// CreateDirectory when their target is a virtual directory.
    /// </summary>
    enum SubFileIncludeState
    {
        IncludeEmpty = 0,
        IncludeReady = 1
    }

    /// <summary>
    /// One item found while expanding the selection. Attributes stays zero when it could not be
    /// read, and both container IDs stay null unless the walked folder was renamed or duplicated
    /// inside its own folder.
    /// </summary>
    struct PendingNode
    {
        public string NodeId;
        /// <summary>
        /// Null when unknown; such a file gets no FileSize annotation and is never grouped when a
        /// size threshold applies.
        /// </summary>
        public Nullable<long> Size;
        public bool IsFolder;
        public SubFileIncludeState Disposition;
        public string SourceContainerId;
        public string TargetContainerId;
        public FileSystemNodeAttributes Attributes;
    }

    /// <summary>
    /// Produces the operation list for one run and always ends by raising Stopped exactly once,
    /// with a result, a cancellation flag or the exception.
    /// </summary>
    void BuildFileListThreadProc(object param)
    {
        m_IsRunning = true;

        try
        {
            // Reservations from an earlier run must not block names in this one.
            m_DuplicateTargetFolderIDs.Clear();
            var parameters = (UniformBulkCopyOrMoveParameters)param;

            FileBulkOperationParameters opParams = new FileBulkOperationParameters()
            {
                OperationType = parameters.OperationType == UniformBulkOperationType.Copy ? FileBulkOperationType.Copy : FileBulkOperationType.Move,
                SourceProject = parameters.SourceProject,
                SourceServiceName = parameters.SourceServiceName,
                TargetProject = parameters.TargetProject,
                TargetServiceName = parameters.TargetServiceName
            };

            var sourceProvider = m_FileSystemProviderService.GetProvider(parameters.SourceProject, parameters.SourceServiceName);
            var targetProvider = m_FileSystemProviderService.GetProvider(parameters.TargetProject, parameters.TargetServiceName);

            // The context info providers supply duplicate names through GetDuplicatedNodeID.
            var sourceContextInfoProvider = m_FileSystemContextInfoProviderService.GetProvider(parameters.SourceProject, parameters.SourceServiceName);
            var targetContextInfoProvider = m_FileSystemContextInfoProviderService.GetProvider(parameters.TargetProject, parameters.TargetServiceName);

            // Targets that are not re-rooted are built relative to this path.
            var targetFilesBasePath = targetProvider.GetNodeByID(parameters.TargetBaseContainerNodeID, FileSystemNodeProperties.Path).Path;

            var providerEquals = sourceProvider.Project.Equals(targetProvider.Project);
            // True when copying or moving within the very same folder: same project and
            // ordinal-equal base container IDs.
            var sameFilesBasePath = providerEquals && parameters.SourceBaseContainerNodeID.Equals(parameters.TargetBaseContainerNodeID, StringComparison.Ordinal);
            // Duplicates are made only for copies within the same folder.
            var makeDuplicatedAndSameFilesBasePath = sameFilesBasePath && parameters.MakeDuplicatesWhenConflict && parameters.OperationType == UniformBulkOperationType.Copy;

            var resultOpParams = new List<FileOperationParameters>(parameters.SourceFilesNodeIDsHint.Length);
            // Kept apart so all deletions can be appended after every move.
            var deletionOpParams = new List<FileOperationParameters>();

            foreach (var sourceNodeID in parameters.SourceFilesNodeIDsHint)
            {
                // Set when the selected folder gets a new or duplicated ID; its own entry then
                // targets that ID directly.
                var sameSourceNode = false;

                var sourceFileSystemNode = sourceProvider.GetNodeByID(sourceNodeID, FileSystemNodeProperties.Type);

                var entries = new List<PendingNode>(1);
                if (sourceFileSystemNode.NodeType == FileSystemNodeType.File)
                {
                    var e = new PendingNode { NodeId = sourceNodeID };

                    // Any exception while reading size or attributes is swallowed; the file is
                    // still added, with null Size and zero Attributes, and so gets neither
                    // annotation.
                    try
                    {
                        var p = FileSystemNodeProperties.Attributes;

                        // Request the file size unless it is hinted
                        Nullable<long> hintedSize = null;
                        // The size is requested from the provider only when no hint exists for
                        // this node.
                        if (parameters.NodeSizesBySourceID == null || !parameters.NodeSizesBySourceID.TryGetValue(sourceNodeID, out hintedSize))
                            p |= FileSystemNodeProperties.Size;

                        var sourceFileSystemNode2 = sourceProvider.GetNodeByID(sourceNodeID, p);
                        e.Size = hintedSize ?? sourceFileSystemNode2.Size;
                        e.Attributes = sourceFileSystemNode2.Attributes;
                    }
                    catch
                    {
                    }

                    entries.Add(e);
                }
                else
                {
                    // Add folder deletion operation
                    if (parameters.OperationType == UniformBulkOperationType.Move)
                    {
                        // For moves, the selected folder and each descendant container get a
                        // Delete in the source location.
                        deletionOpParams.Add(new FileOperationParameters()
                        {
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = parameters.SourceProject,
                                ServiceName = parameters.SourceServiceName,
                                FileSystemNodeID = sourceNodeID
                            }
                        });

                        // AllChildren with a Container filter returns every nested folder, not
                        // only direct subfolders.
                        var childNodeIDs = sourceProvider.GetChildNodeIDs(sourceNodeID, new FileSystemChildNodeRetrievalOptions()
                        {
                            RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
                            NodeTypeFilter = FileSystemNodeType.Container
                        });

                        deletionOpParams.AddRange(childNodeIDs.Select(id => new FileOperationParameters()
                        {
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = parameters.SourceProject,
                                ServiceName = parameters.SourceServiceName,
                                FileSystemNodeID = id
                            }
                        }));
                    }

                    // Both stay null unless the folder is renamed or duplicated inside its own
                    // folder; a null pair means WalkDirectory's entries are not re-rooted.
                    string sourceTargetNodeID = null, newNodeID2 = null;
                    {
                        string newNodeID;

                        // Construct a source-target pair for files with explicit specification of the resulting names
                        if (sameFilesBasePath && parameters.NewNodeNamesBySourceID.TryGetValue(sourceNodeID, out newNodeID))
                        {
                            // newNodeID2 becomes the ID of a sibling named by the new name under
                            // the same parent; NewNodeNamesBySourceID is read only when
                            // sameFilesBasePath holds.
                            sourceTargetNodeID = sourceNodeID;
                            newNodeID2 = ResolveTargetNodeID(sourceNodeID, newNodeID, sourceProvider);
                            sameSourceNode = true;
                        }

                        if (makeDuplicatedAndSameFilesBasePath)
                        {
                            sourceTargetNodeID = sourceNodeID;
                            // The duplicate starts from the renamed ID when one exists, else from
                            // the original; the source providers apply because here source and
                            // target share a project.
                            newNodeID2 = CreateNewFolder(sourceProvider, sourceContextInfoProvider, newNodeID2 ?? sourceNodeID);

                            sameSourceNode = true;
                        }

                        WalkDirectory(sourceProvider, entries, sourceNodeID, sourceTargetNodeID, newNodeID2,
                            targetProvider, parameters.TargetBaseContainerNodeID);
                    }
                }

                // Paths are taken relative to the selected node's parent, so the node's own name
                // stays in the target: parent P, node P/A/x gives A/x, which lands at T/A/x under
                // target base T.
                var baseFolderID = sourceProvider.GetParentNodeID(sourceNodeID);
                var baseFolderPath = sourceProvider.GetNodeByID(baseFolderID, FileSystemNodeProperties.Path).Path;

                foreach (var i in entries)
                {
                    var srcNodeID = i.NodeId;

                    string targetNodeID;

                    // Only the selected folder's own entry has NodeId equal to SourceContainerId;
                    // it goes straight to the new or duplicated ID.
                    if (sameSourceNode && i.NodeId.Equals(i.SourceContainerId, StringComparison.Ordinal))
                        targetNodeID = i.TargetContainerId;
                    else
                    {
                        // Is there the custom name?
                        string srcNodePath;
                        string newNodeID = null;
                        // NewNodeNamesBySourceID must be non-null here. A custom name switches the
                        // source path to the renamed sibling's path, so the target path carries
                        // the new name.
                        if (parameters.NewNodeNamesBySourceID.TryGetValue(srcNodeID, out newNodeID))
                        {
                            var absoluteSourceNodeID = ResolveTargetNodeID(srcNodeID, newNodeID, sourceProvider);
                            srcNodePath = sourceProvider.GetNodeByID(absoluteSourceNodeID, FileSystemNodeProperties.Path).Path;
                        }
                        else
                            srcNodePath = sourceProvider.GetNodeByID(srcNodeID, FileSystemNodeProperties.Path).Path;

                        // Construct the absolute target path
                        var absoluteNodeID = BuildRelativeTargetID(sourceProvider, baseFolderPath, srcNodePath, targetProvider, targetFilesBasePath);
                        targetNodeID = targetProvider.GetNodeIDFromPath(absoluteNodeID,
                            i.IsFolder ? FileSystemNodeType.Container : FileSystemNodeType.File);

                        // Entries with no re-rooting container, such as directly selected files,
                        // get a fresh duplicate ID on the target. Entries inside a duplicated
                        // folder reach the else branch, since duplicating implies the same folder,
                        // and are re-rooted under it.
                        if (makeDuplicatedAndSameFilesBasePath && i.TargetContainerId == null)
                            targetNodeID = CreateNewFolder(targetProvider, targetContextInfoProvider, targetNodeID);
                        else if (sameFilesBasePath)
                            targetNodeID = ResolveTargetNodeID(i, targetProvider, targetNodeID);
                    }

                    FileOperationParameters itemParams;

                    if (i.IsFolder)
                    {
                        // A folder that holds files and whose target is a virtual directory emits
                        // no CreateDirectory; empty folders always emit one.
                        if (i.Disposition == SubFileIncludeState.IncludeReady &&
                            (targetProvider.GetNodeByID(targetNodeID, FileSystemNodeProperties.Attributes).Attributes &
                            FileSystemNodeAttributes.VirtualDirectory) == FileSystemNodeAttributes.VirtualDirectory)
                            continue;

                        // CreateDirectory carries the folder to create in SourceLocation, in the
                        // target project.
                        itemParams = new FileOperationParameters()
                        {
                            OperationType = FileOperationType.CreateDirectory,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = parameters.TargetProject,
                                ServiceName = parameters.TargetServiceName,
                                FileSystemNodeID = targetNodeID
                            }
                        };

                        // Under duplication SourceContainerId is the selected folder's original ID
                        // for every walked entry.
                        if (makeDuplicatedAndSameFilesBasePath)
                            itemParams.Annotations[PropertyKeys.TargetFolderBadgeID] = i.SourceContainerId;
                    }
                    else
                    {
                        itemParams = new FileOperationParameters()
                        {
                            OperationType = parameters.OperationType == UniformBulkOperationType.Move ? FileOperationType.Move : FileOperationType.Copy,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = parameters.SourceProject,
                                ServiceName = parameters.SourceServiceName,
                                FileSystemNodeID = srcNodeID
                            },
                            TargetLocation = new FileOperationLocation()
                            {
                                Project = parameters.TargetProject,
                                ServiceName = parameters.TargetServiceName,
                                FileSystemNodeID = targetNodeID
                            }
                        };

                        // GroupFileOperations reads this annotation as a long when a size
                        // threshold is set.
                        if (i.Size.HasValue)
                            itemParams.Annotations[PropertyKeys.FileSize] = i.Size.Value;
                    }

                    // Zero attributes add no annotation.
                    if (i.Attributes != 0)
                        itemParams.Annotations[PropertyKeys.NodeAttributes] = i.Attributes;

                    resultOpParams.Add(itemParams);
                }
            }

            // Append folder deletion operations
            if (parameters.OperationType == UniformBulkOperationType.Move)
            {
                // Longer IDs come first, and OrderByDescending keeps equal lengths in their
                // original order; where a subfolder's ID extends its parent's, subfolders are
                // deleted before the folders containing them.
                deletionOpParams = deletionOpParams.OrderByDescending(p => p.SourceLocation.FileSystemNodeID.Length).ToList();
                resultOpParams.AddRange(deletionOpParams);
            }

            // Runs after deletions are appended, so grouping sees them; they are never groupable
            // and end any run.
            resultOpParams = ArrangeOperations(parameters, resultOpParams);

            opParams.OperationItems = resultOpParams.ToArray();

            OnStopped(new FileBulkOperationPreparationStopEventArgs()
            {
                Result = opParams
            });
        }
        catch (ThreadAbortException)
        {
            // Raised when Cancel aborts the thread.
            OnStopped(new FileBulkOperationPreparationStopEventArgs()
            {
                IsCancelled = true
            });
        }
        catch (Exception ex)
        {
            OnStopped(new FileBulkOperationPreparationStopEventArgs()
            {
                ErrorException = ex
            });
        }
        finally
        {
            // Runs after Stopped, so handlers still see IsRunning true and a Start from a handler
            // throws.
            m_IsRunning = false;
        }
    }

    /// <summary>
    /// Grouping runs first, so the operation added by MakeRootTargetFolderBrand is never grouped
    /// and lands last, after the deletions.
    /// </summary>
    List<FileOperationParameters> ArrangeOperations(UniformBulkCopyOrMoveParameters p, List<FileOperationParameters> operations)
    {
        operations = GroupFileOperations(p, operations);
        return MakeRootTargetFolderBrand(p, operations);
    }

    /// <summary>
    /// For moves out of a non-root virtual source directory whose entire content is selected,
    /// appends a CreateDirectory for that directory in the source project; in every other case the
    /// list is returned unchanged.
    /// </summary>
    List<FileOperationParameters> MakeRootTargetFolderBrand(UniformBulkCopyOrMoveParameters p, List<FileOperationParameters> operations)
    {
        if (p.OperationType != UniformBulkOperationType.Move)
            return operations;

        var fileSystemProvider = m_FileSystemProviderService.GetProvider(p.SourceProject, p.SourceServiceName);
        if (fileSystemProvider.RootNodeID == p.SourceBaseContainerNodeID || p.SourceFilesNodeIDsHint.Length == 0)
            return operations;

        var sourceBaseContainerNode = fileSystemProvider.GetNodeByID(p.SourceBaseContainerNodeID, FileSystemNodeProperties.Attributes);
        if ((sourceBaseContainerNode.Attributes & FileSystemNodeAttributes.VirtualDirectory) != FileSystemNodeAttributes.VirtualDirectory)
            return operations;

        // Reading at most N+1 children is enough to see whether anything beyond the N selected
        // exists: with 3 selected and 5 children, 4 are read and 4 > 3 leaves the list unchanged.
        var parent = new HashSet<string>(fileSystemProvider.GetChildNodeIDs(p.SourceBaseContainerNodeID, new FileSystemChildNodeRetrievalOptions()
            {
                RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly
            }).Take(p.SourceFilesNodeIDsHint.Length + 1), FileSystemProviderExtensions.GetNodeIDComparer(fileSystemProvider, IDComparisonType.Normalized));

        // When the source base container has some files that aren't subject of this operation
        if (parent.Count > p.SourceFilesNodeIDsHint.Length || parent.Except(p.SourceFilesNodeIDsHint).Any())
            return operations;

        // The directory's own ID goes in SourceLocation, the same way other CreateDirectory
        // operations name their node.
        var operation = new FileOperationParameters()
        {
            OperationType = FileOperationType.CreateDirectory,
            SourceLocation = new FileOperationLocation()
            {
                Project = p.SourceProject,
                ServiceName = p.SourceServiceName,
                FileSystemNodeID = p.SourceBaseContainerNodeID
            }
        };

        operations.Add(operation);
        return operations;
    }

    /// <summary>
    /// Copy groups carry this as their MaximumRowCountKey annotation.
    /// </summary>
    const int DefaultGroupingSize = 20;

    /// <summary>
    /// Collapses each run of consecutive groupable operations into one Multiple operation at the
    /// run's position. It is active only when the UseOperationGrouping key is present, whatever its
    /// value, and there are at least two operations.
    /// </summary>
    List<FileOperationParameters> GroupFileOperations(UniformBulkCopyOrMoveParameters p, List<FileOperationParameters> operations)
    {
        if (operations.Count <= 1 || !p.Annotations.ContainsKey(PropertyKeys.UseOperationGrouping))
            return operations;

        FileOperationType groupableOperationType;

        // Only copy and move bulk operations group; any other type returns the list untouched.
        switch (p.OperationType)
        {
            case UniformBulkOperationType.Copy:
                groupableOperationType = FileOperationType.Copy;
                break;
            case UniformBulkOperationType.Move:
                groupableOperationType = FileOperationType.Move;
                break;
            default:
                return operations;
        }

        // With a threshold, only operations whose FileSize is at or below it group: with a bound
        // of 1000, 800 groups while 1500 and size-less operations stay single.
        var thresholdSize = p.Annotations.GetValueOrDefault<long?>(PropertyKeys.SmallFileUpperBound);

        // The target provider is used because CreateDirectory operations name target nodes.
        var provider = m_FileSystemProviderService.GetProvider(p.TargetProject, p.TargetServiceName);

        var r = new List<FileOperationParameters>();
        var g = new List<FileOperationParameters>();
        // Index in r where the open run's group will be inserted; -1 while no run is open.
        var groupingPosition = -1;

        for (int i = 0; i < operations.Count; i++)
        {
            var op = operations[i];

            bool groupable = false;
            if (op.OperationType == groupableOperationType)
            {
                if (thresholdSize.HasValue)
                {
                    object size;
                    if (op.Annotations.TryGetValue(PropertyKeys.FileSize, out size))
                    {
                        var sz = (long)size;
                        if (sz <= thresholdSize.Value)
                            groupable = true;
                    }
                }
                else
                    groupable = true;
            }
            else if (op.OperationType == FileOperationType.CreateDirectory &&
                (provider.GetNodeByID(op.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Attributes).Attributes &
                FileSystemNodeAttributes.VirtualDirectory) == FileSystemNodeAttributes.VirtualDirectory)
                groupable = true;

            // A non-groupable operation is added to r before the open run is flushed, and the
            // group is inserted at groupingPosition ahead of it. Example [D,c1,c2,X]: r=[D], run
            // starts at 1, X gives r=[D,X], and the insert yields [D,G,X].
            if (groupable)
            {
                if (groupingPosition < 0)
                    groupingPosition = r.Count;

                g.Add(op);
            }
            else
                r.Add(op);

            if (g.Count > 0)
            {
                // A run is flushed at the first non-groupable operation after it or at the last
                // operation.
                if (!groupable || i == operations.Count - 1)
                {
                    AppendOperationGroup(p, r, groupingPosition, g, groupableOperationType);

                    groupingPosition = -1;
                    g.Clear();
                }
            }
        }

        return r;
    }

    /// <summary>
    /// A run of one is inserted unchanged; longer runs are wrapped in a single Multiple operation.
    /// </summary>
    void AppendOperationGroup(UniformBulkCopyOrMoveParameters p, List<FileOperationParameters> operations, int position, List<FileOperationParameters> ops, FileOperationType operationType)
    {
        if (ops.Count == 0)
            return;

        if (ops.Count == 1)
        {
            operations.Insert(position, ops[0]);
            return;
        }

        // The wrapper names only project and service; node IDs live in the nested operations.
        var r = new FileOperationParameters()
        {
            Mode = FileOperationMode.Multiple,
            OperationType = operationType,
            SourceLocation = new FileOperationLocation()
            {
                Project = p.SourceProject,
                ServiceName = p.SourceServiceName
            },
            TargetLocation = new FileOperationLocation()
            {
                Project = p.TargetProject,
                ServiceName = p.TargetServiceName
            },
            Operations = ops.ToArray()
        };

        // Only copy groups receive the row limit.
        if (operationType == FileOperationType.Copy)
            r.Annotations[PropertyKeys.MaximumRowCountKey] = DefaultGroupingSize;

        operations.Insert(position, r);
    }

    /// <summary>
    /// Resolves newNodeID as a path relative to nodeID's parent and returns the ID for it, with
    /// nodeID's node type: for P/A and new name B it yields the container ID of P/B. With a null or
    /// empty ID or name, or no provider, nodeID comes back unchanged.
    /// </summary>
    static string ResolveTargetNodeID(string nodeID, string newNodeID, IFileSystemProvider targetProvider)
    {
        if (!string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(newNodeID) && targetProvider != null)
        {
            var fileSystemNodeType = targetProvider.GetNodeByID(nodeID, FileSystemNodeProperties.Type).NodeType;
            var parentNodeID = targetProvider.GetParentNodeID(nodeID);
            var parentNodePath = targetProvider.GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
            var resolvedNodePath = targetProvider.GetAbsolutePathFromRelativePath(parentNodePath, newNodeID);
            var resolvedNodeID = targetProvider.GetNodeIDFromPath(resolvedNodePath, fileSystemNodeType);
            return resolvedNodeID;
        }

        return nodeID;
    }

    /// <summary>
    /// Takes srcNodePath relative to baseFolderPath on the source provider and joins it onto
    /// targetPath with the target provider; the result is a path, which the caller turns into an
    /// ID. Example: base /P, node /P/A/x, target /T gives /T/A/x.
    /// </summary>
    static string BuildRelativeTargetID(IFileSystemProvider SourceProvider, string baseFolderPath, string srcNodePath, IFileSystemProvider TargetProvider, string targetPath)
    {
        var shortPath2 = SourceProvider.GetRelativePathFromAbsolutePath(baseFolderPath, srcNodePath);
        var fullPath3 = TargetProvider.GetAbsolutePathFromRelativePath(targetPath, shortPath2);
        return fullPath3;
    }

    /// <summary>
    /// Does nothing unless running; otherwise aborts the worker, which then raises Stopped with
    /// IsCancelled set.
    /// </summary>
    public void Cancel()
    {
        if (!IsRunning)
            return;

        lock (this)
            m_Thread.Abort();
    }

    /// <summary>
    /// True from Start until the worker's finally block, after Stopped has been raised.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            return m_IsRunning;
        }
    }

    UniformBulkCopyOrMoveParameters m_Parameters;
    Thread m_Thread;
    /// <summary>
    /// Filled in by MEF composition; both services are used by the worker, so composition must
    /// happen before Start.
    /// </summary>
    [Import]
    IFileSystemProviderService m_FileSystemProviderService;
    [Import]
    IFileSystemContextInfoProviderService m_FileSystemContextInfoProviderService;
    /// <summary>
    /// Written by the worker and read by callers on other threads.
    /// </summary>
    volatile bool m_IsRunning;

    /// <summary>
    /// Runs on the worker thread. Copying the delegate first keeps an unsubscribe between the check
    /// and the call from nulling it.
    /// </summary>
    void OnStopped(FileBulkOperationPreparationStopEventArgs ev)
    {
        EventHandler<FileBulkOperationPreparationStopEventArgs> e = Stopped;
        if (e != null)
            e(this, ev);
    }

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;
    /// <summary>
    /// Null until the first Start.
    /// </summary>
    public FileBulkOperationType? OperationType
    {
        get { return m_OperationType; }
    }
    FileBulkOperationType? m_OperationType;

    void OnOperationTypeChanged(FileBulkOperationType? newOperationType)
    {
        m_OperationType = newOperationType;
    }
}
