/*
 * Turns a list of selected node IDs into a tree of delete operations, computed on a background
 * thread. Start checks that no run is in progress and that Parameters is set, then launches
 * FileListBuilderWorker with those parameters. The worker sorts each selected node as a bucket,
 * file or folder and collects the node IDs to remove per bucket name, asking for a bucket's
 * versioning status only when a case needs it. It then packs those IDs into
 * FileOperationParameters items and reports the result, a cancellation or an exception through
 * Stopped, raised on the worker thread. Cancel aborts that thread, and the volatile _IsRunning
 * flag is shared by the caller and worker threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Gapotchenko.FX.Linq;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

/// <summary>
/// Implements a file list builder for a deletion operation.
/// </summary>
sealed class DeletionFileListBuilder : IDeletionFileListBuilder
{
    /// <inheritdoc/>
    public DeletionFileListBuilderParameters Parameters { get; set; }

    /// <inheritdoc/>
    public void Start()
    {
        // A second Start during a run, or a Start with no parameters, is rejected rather than
        // queued.
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();

        // Set before the thread exists, so a Start or Cancel call arriving right after this sees a
        // run in progress.
        _IsRunning = true;

        lock (this)
        {
            _Thread = new Thread(FileListBuilderWorker);
            // The worker reads its parameters from this argument, so replacing Parameters after
            // Start does not affect the current run.
            _Thread.Start(Parameters);
        }
    }

    /// <summary>
    /// Runs on the thread created in Start. It fills a set of IDs per bucket name, a set of whole
    /// buckets and a set of parent folders, then builds the operation list from them.
    /// </summary>
    void FileListBuilderWorker(object arg)
    {
        _IsRunning = true;

        try
        {
            var operationParameters = (DeletionFileListBuilderParameters)arg;

            var result = new FileBulkOperationParameters()
            {
                OperationType = FileBulkOperationType.Delete,
                SourceProject = operationParameters.Project,
                SourceServiceName = operationParameters.ServiceName,
            };

            var provider = _FileSystemService.GetProvider(operationParameters.Project);

            bool recursive = true;

            // Recursive is the default; only an annotation whose value is exactly the RecursiveOff
            // string turns it off.
            if (operationParameters.Annotations.TryGetValue(OperationAnnotationNames.Recursive, out var vRecursive) &&
                vRecursive as string == OperationAnnotationValues.RecursiveOff)
            {
                recursive = false;
            }

            bool versionsOnly = operationParameters.Annotations.GetFlag(OperationAnnotationNames.VersionsOnly);

            // Caches versioning info by bucket name, so each bucket's status is fetched from the
            // service at most once per run.
            var versioningInfoByBucket = new Dictionary<string, AmazonBucketVersioningInfo>(StringComparer.Ordinal);

            // The service takes a container node ID, so the bucket name is first turned into one
            // through the provider.
            var versioningInfoFactory = new Func<string, AmazonBucketVersioningInfo>(bucketName =>
            {
                return _VersioningService.Value.GetBucketVersioning(operationParameters.Project, provider.GetNodeIDFromPath(bucketName, FileSystemNodeType.Container));
            });

            // Node-ID sets below use the provider's comparer, while bucket-name keys and bucket
            // IDs use ordinal comparison.
            var comparer = provider.GetNodeIDComparer(IDComparisonType.Default);

            // Holds IDs of selected buckets; these become their own delete operations, separate
            // from the per-bucket object lists.
            var deletedIds = new HashSet<string>(StringComparer.Ordinal);
            var fileOperationBuckets = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
            var foldersToDeletePath = new HashSet<string>(comparer);
            var affectedIds = new HashSet<string>(comparer);

            // DELETION POLICY

            foreach (var nodeId in operationParameters.FilesNodeIDs)
            {
                var objectName = provider.GetObjectName(nodeId);

                // Lazy, so the versioning lookup happens only in branches that read the status;
                // the versions-only and delete-marker branches never trigger it.
                var getBucketVersioning = new Lazy<AmazonBucketVersioningInfo>(() =>
                {
                    return versioningInfoByBucket.GetOrAdd(objectName.BucketName, versioningInfoFactory);
                });

                // Buckets skip everything below: they get no per-bucket set and add no parent
                // folder.
                if (objectName.Type == AmazonFileSystemObjectType.Bucket)
                {
                    deletedIds.Add(nodeId);
                    continue;
                }

                // The set is created even if no IDs end up in it; an empty set later yields no
                // operation.
                if (!fileOperationBuckets.TryGetValue(objectName.BucketName, out var fileOperationBucket))
                {
                    fileOperationBucket = new HashSet<string>(comparer);
                    fileOperationBuckets[objectName.BucketName] = fileOperationBucket;
                }

                // Parent folders of every selected non-bucket node are recorded so that emptied
                // folders can be removed after their contents.
                if (recursive)
                {
                    var parentNodeID = provider.GetParentNodeID(nodeId);
                    foldersToDeletePath.Add(parentNodeID);
                }

                if (objectName.Type == AmazonFileSystemObjectType.File)
                {
                    // Only the versions returned by GetFileVersions are scheduled here, not the
                    // selected node ID itself.
                    if (objectName.IsDeleted || objectName.IsDeleteMarker)
                    {
                        // Current node is a delete marker.
                        // Need to strip it from the path.
                        var nonDeleteMarkerNodeID = provider.GetFileVersions(nodeId)
                            .Select(n => n.ID);

                        foreach (var versionId in nonDeleteMarkerNodeID)
                        {
                            fileOperationBucket.Add(versionId);
                            affectedIds.Add(versionId);
                        }
                    }
                    else if (versionsOnly)
                    {
                        // Versions-only mode deletes exactly the selected node, without consulting
                        // versioning or touching other versions.
                        fileOperationBucket.Add(nodeId);
                        affectedIds.Add(nodeId);
                    }
                    else
                    {
                        if (getBucketVersioning.Value.Status == AmazonBucketVersioningStatus.Enabled)
                        {
                            // A node with a null or unversioned VersionID on a versioning-enabled
                            // bucket pulls in all of its versions, unless any of those versions is
                            // deleted or a delete marker.
                            if (objectName.VersionID == null || objectName.VersionID == AmazonFileSystemObjectName.UnversionedID)
                            {
                                // If this is the last remaining versioned object,
                                // we need to schedule correct IDs for removal.

                                var versionNodes = provider.GetFileVersions(nodeId).Memoize();

                                // Delete version files
                                if (!versionNodes
                                    .Select(n => provider.GetObjectName(n.ID))
                                    .Where(n => n.IsDeleted || n.IsDeleteMarker)
                                    .Any())
                                {
                                    // versionNodes was memoized, so this second pass reuses the
                                    // versions already read by Any instead of querying the
                                    // provider again.
                                    foreach (var versionNode in versionNodes)
                                    {
                                        fileOperationBucket.Add(versionNode.ID);
                                        affectedIds.Add(versionNode.ID);
                                    }
                                }
                            }
                        }

                        // The selected node is scheduled in every non-deleted, non-versions-only
                        // case, whether or not its versions were added above.
                        fileOperationBucket.Add(nodeId);
                    }
                }
                else // Is AmazonFileSystemObjectType.Directory
                {
                    // For a deleted folder, every version ID of every descendant is scheduled.
                    if (objectName.IsDeleted || objectName.IsDeleteMarker)
                    {
                        // Current node is a delete marker.
                        // Need to strip it from the path.
                        var childVersionIDs = provider.GetAllChildrenVersionIDs(nodeId);

                        foreach (var subFileID in childVersionIDs)
                        {
                            fileOperationBucket.Add(subFileID);
                            affectedIds.Add(subFileID);
                        }
                    }
                    else
                    {
                        if (getBucketVersioning.Value.Status == AmazonBucketVersioningStatus.Enabled)
                        {
                            // Holds a folder-marker group whose handling depends on the key that
                            // follows it in ordinal order.
                            IGrouping<string, string> grouping = null;

                            // Grouping by ordinal string puts identical IDs into one group, and
                            // ordering by key makes any key that extends a marker's key come right
                            // after that marker.
                            foreach (var g in provider
                                .GetAllChildrenVersionIDs(nodeId)
                                .GroupBy(n => n, StringComparer.Ordinal)
                                .OrderBy(n => n.Key, StringComparer.Ordinal))
                            {
                                // With a pending marker M, a following key that begins with M
                                // schedules all of M's entries; any other following key schedules
                                // only M's key.
                                if (grouping != null)
                                {
                                    if (g.Key.StartsWith(grouping.Key, StringComparison.Ordinal))
                                    {
                                        foreach (var v in grouping)
                                        {
                                            fileOperationBucket.Add(v);
                                            affectedIds.Add(v);
                                        }
                                    }
                                    else
                                    {
                                        fileOperationBucket.Add(grouping.Key);
                                    }

                                    grouping = null;
                                }

                                // A group none of whose entries resolves to a deleted object or
                                // delete marker is scheduled whole and never held as pending.
                                if (!g
                                    .Select(n => provider.GetObjectName(n))
                                    .Where(n => n.IsDeleted || n.IsDeleteMarker)
                                    .Any())
                                {
                                    foreach (var n in g)
                                    {
                                        fileOperationBucket.Add(n);
                                        affectedIds.Add(n);
                                    }
                                    continue;
                                }
                                else
                                {
                                    // A marker group with deleted entries waits for the next key
                                    // to decide its fate; any other such group is scheduled by key
                                    // alone.
                                    if (g.Key.EndsWith("/" + AmazonFileSystemObjectName.FolderSpecialNameID))
                                    {
                                        grouping = g;
                                    }
                                    else
                                    {
                                        fileOperationBucket.Add(g.Key);
                                    }
                                }
                            }

                            // A marker still pending when the loop ends had no following key, so
                            // only its key is scheduled.
                            if (grouping != null)
                            {
                                fileOperationBucket.Add(grouping.Key);
                            }
                        }
                        else
                        {
                            // Reached when versioning is not Enabled; children are listed as
                            // current file nodes rather than as version IDs.
                            var getChildNodeArgs = new FileSystemChildNodeRetrievalOptions()
                            {
                                RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
                                NodeTypeFilter = FileSystemNodeType.File,
                                Flags = FileSystemChildNodeRetrievalFlags.VirtualDirectoryFiles // the folders' marker objects, which the checks below look for
                            };

                            // Any status other than Enabled or Off takes this path, which uses the
                            // same pending-marker rule as the enabled branch.
                            if (getBucketVersioning.Value.Status != AmazonBucketVersioningStatus.Off)
                            {
                                string grouping = null;

                                // Ordinal sorting places a marker's ID directly before any child
                                // ID that starts with it.
                                foreach (var enumFileID in provider
                                    .GetChildNodeIDs(nodeId, getChildNodeArgs)
                                    .OrderBy(v => v, StringComparer.Ordinal))
                                {
                                    if (grouping != null)
                                    {
                                        // When the next ID extends the pending marker, every
                                        // version of the marker is scheduled instead of just its
                                        // ID.
                                        if (enumFileID.StartsWith(grouping, StringComparison.Ordinal))
                                        {
                                            foreach (var n in provider.GetFileVersions(grouping))
                                            {
                                                fileOperationBucket.Add(n.ID);
                                                affectedIds.Add(n.ID);
                                            }
                                        }
                                        else
                                        {
                                            fileOperationBucket.Add(grouping);
                                        }

                                        grouping = null;
                                    }

                                    // Folder markers are held back one step; all other IDs are
                                    // scheduled at once.
                                    if (enumFileID.EndsWith("/" + AmazonFileSystemObjectName.FolderSpecialNameID))
                                    {
                                        grouping = enumFileID;
                                    }
                                    else
                                    {
                                        fileOperationBucket.Add(enumFileID);
                                    }
                                }

                                // A marker at the end of the sorted list has no follower, so only
                                // its own ID is scheduled.
                                if (grouping != null)
                                {
                                    fileOperationBucket.Add(grouping);
                                }
                            }
                            else
                            {
                                // With versioning off, every child file ID is scheduled directly.
                                foreach (var enumFileID in provider.GetChildNodeIDs(nodeId, getChildNodeArgs))
                                {
                                    fileOperationBucket.Add(enumFileID);
                                }
                            }
                        }
                    }
                }
            }


            // BUILD

            var aggTasks = new List<FileOperationParameters>();
            {
                // Operation items go in this order: per-bucket object deletes, then bucket
                // deletes, then folder deletes.
                foreach (var kvp in fileOperationBuckets)
                {
                    var filesInBucket = kvp.Value;

                    var deleteTasks = new List<FileOperationParameters>(filesInBucket.Count);

                    deleteTasks.AddRange(filesInBucket.Select(n => new FileOperationParameters()
                    {
                        OperationType = FileOperationType.Delete,
                        SourceLocation = new FileOperationLocation()
                        {
                            Project = operationParameters.Project,
                            ServiceName = operationParameters.ServiceName,
                            FileSystemNodeID = n
                        }
                    }));

                    // Several IDs in one bucket become a single Multiple-mode operation wrapping
                    // the individual deletes.
                    if (deleteTasks.Count > 1)
                    {
                        var task = new FileOperationParameters()
                        {
                            Mode = FileOperationMode.Multiple,
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = operationParameters.Project,
                                ServiceName = operationParameters.ServiceName
                            },
                            Operations = deleteTasks.ToArray()
                        };

                        aggTasks.AddRange(new[] { task });
                    }
                    else
                    {
                        // Zero or one delete is added as is, so an empty bucket set contributes
                        // nothing.
                        aggTasks.AddRange(deleteTasks);
                    }
                }


                // Selected buckets become delete operations of their own, kept apart from object
                // deletes.
                var deleteObjects = new List<FileOperationParameters>(deletedIds.Count);

                deleteObjects.AddRange(deletedIds.Select(n => new FileOperationParameters()
                {
                    OperationType = FileOperationType.Delete,
                    SourceLocation = new FileOperationLocation()
                    {
                        Project = operationParameters.Project,
                        ServiceName = operationParameters.ServiceName,
                        FileSystemNodeID = n
                    }
                }));

                {
                    // Two or more buckets are wrapped in one MultipleParallel operation, and a
                    // single bucket is added directly.
                    if (deleteObjects.Count > 1)
                    {
                        var task = new FileOperationParameters()
                        {
                            Mode = FileOperationMode.MultipleParallel,
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = operationParameters.Project,
                                ServiceName = operationParameters.ServiceName
                            },
                            Operations = deleteObjects.ToArray()
                        };

                        aggTasks.AddRange(new[] { task });
                    }
                    else
                    {
                        aggTasks.AddRange(deleteObjects);
                    }
                }

                // Folder cleanup happens only in recursive mode and only when some non-bucket node
                // was selected.
                if (recursive && foldersToDeletePath.Count > 0)
                {
                    // Parents that are not directories, such as the bucket itself, are dropped
                    // before sorting.
                    var sortedFolders = new List<string>(foldersToDeletePath
                        .Where(n => provider.GetObjectName(n).Type == AmazonFileSystemObjectType.Directory)
                        .OrderBy(n => n));

                    if (sortedFolders.Count > 0)
                    {
                        // Keep only the topmost folders.
                        string topFolder = sortedFolders[0];
                        // Keeps only folders not nested in a kept one: sorted "d1", "d1/d2", "d3"
                        // gives "d1" (kept), "d1/d2" (starts with "d1", removed), "d3" (kept,
                        // becomes the new top).
                        int i = 1;
                        while (i < sortedFolders.Count)
                        {
                            string folder = sortedFolders[i];
                            if (folder.StartsWith(topFolder))
                            {
                                sortedFolders.RemoveAt(i);
                            }
                            else
                            {
                                topFolder = folder;
                                i++;
                            }
                        }

                        // The capacity comes from the unfiltered set, so it can exceed the number
                        // of items added.
                        var folderDeleteTasks = new List<FileOperationParameters>(foldersToDeletePath.Count);
                        folderDeleteTasks.AddRange(sortedFolders.Select(n => new FileOperationParameters()
                        {
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation()
                            {
                                Project = operationParameters.Project,
                                ServiceName = operationParameters.ServiceName,
                                FileSystemNodeID = n
                            }
                        }));

                        // Two or more surviving folders become one MultipleParallel operation; a
                        // single folder is added directly.
                        if (folderDeleteTasks.Count > 1)
                        {
                            var task = new FileOperationParameters()
                            {
                                Mode = FileOperationMode.MultipleParallel,
                                OperationType = FileOperationType.Delete,
                                SourceLocation = new FileOperationLocation()
                                {
                                    Project = operationParameters.Project,
                                    ServiceName = operationParameters.ServiceName
                                },
                                Operations = folderDeleteTasks.ToArray()
                            };

                            aggTasks.AddRange(new[] { task });
                        }
                        else
                        {
                            aggTasks.AddRange(folderDeleteTasks);
                        }
                    }
                }
            }

            // The packed operations become the result's items before Stopped is raised with it.
            result.OperationItems = aggTasks.ToArray();

            // Raised on the worker thread, and before the finally block runs, so IsRunning is
            // still true inside Stopped handlers.
            FileListBuilderWorker(new FileBulkOperationPreparationStopEventArgs()
            {
                Result = result
            });
        }
        catch (ThreadAbortException)
        {
            // Reached when Cancel aborts the thread; the event carries IsCancelled and no Result.
            FileListBuilderWorker(new FileBulkOperationPreparationStopEventArgs()
            {
                IsCancelled = true,
            });
        }
        catch (Exception ex)
        {
            // Any other failure is reported through Stopped with the exception instead of
            // propagating off the thread.
            FileListBuilderWorker(new FileBulkOperationPreparationStopEventArgs()
            {
                ErrorException = ex,
            });
        }
        finally
        {
            // Clears the flag in every outcome, after Stopped has been raised.
            _IsRunning = false;
        }
    }

    /// <inheritdoc/>
    public void Cancel()
    {
        // Cancelling when no run is in progress does nothing.
        if (!IsRunning)
            return;

        // Uses the same lock object as Start, which assigns and starts _Thread while holding it.
        lock (this)
        {
            _Thread.Abort();
        }
    }

    /// <inheritdoc/>
    public bool IsRunning => _IsRunning;

    /// <summary>
    /// Overload that raises Stopped; the worker calls it for success, cancellation and error alike.
    /// </summary>
    void FileListBuilderWorker(FileBulkOperationPreparationStopEventArgs e)
    {
        Stopped?.Invoke(this, e);
    }

    /// <inheritdoc/>
    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    /// <inheritdoc/>
    public FileBulkOperationType? OperationType => FileBulkOperationType.Delete;

    /// <summary>
    /// The worker thread of the most recent run, which Cancel aborts.
    /// </summary>
    Thread _Thread;
    /// <summary>
    /// Volatile because it is written by the worker thread and read by caller threads through
    /// IsRunning.
    /// </summary>
    volatile bool _IsRunning;

    /// <summary>
    /// Filled in by MEF composition, so the instance must be composed before Start runs the worker.
    /// </summary>
    [Import]
    IAmazonFileSystemService _FileSystemService;

    /// <summary>
    /// Lazy import, so the versioning service is resolved only on the first versioning lookup in a
    /// run.
    /// </summary>
    [Import]
    System.Lazy<IAmazonFileVersioningService> _VersioningService;
}
