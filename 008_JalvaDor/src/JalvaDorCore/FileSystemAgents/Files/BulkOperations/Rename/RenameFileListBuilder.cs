/*
 * Turns a rename request into an ordered list of file operations on a background thread and
 * reports the outcome through the Stopped event: a finished list, a cancellation or an error.
 * Start hands the current Parameters to a new thread running FileListRetrievalProcedure. That
 * procedure gets providers for the request's project and service and queues directory creations,
 * file moves or copies, and deletions into one FileBulkOperationParameters. A container source is
 * expanded node by node and may ask for confirmation through ConfirmationRequired. An annotation
 * can route everything through a temporary sibling location first. Cancel aborts the worker
 * thread, and isRunning guards against a second concurrent run.
 */
#region Using Directives

using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

#endregion

/// <summary>
/// Acts both as the rename list builder and as a preparation agent for bulk operations; a run
/// always reports through Stopped, never through a return value.
/// </summary>
internal sealed class RenameFileListBuilder :
    IRenameFileListBuilder,
    IFileBulkOperationPreparationAgent
{
    public RenameFileListBuilder()
    {
    }

    /// <summary>
    /// Holds the request that the next Start call hands to the worker thread.
    /// </summary>
    private RenameFileListBuilderParameters parameters;

    /// <summary>
    /// Must be set before Start, which throws InvalidOperationException while this is null; the
    /// worker uses the reference captured at Start.
    /// </summary>
    public RenameFileListBuilderParameters Parameters
    {
        get
        {
            return this.parameters;
        }

        set
        {
            this.parameters = value;
        }
    }

    /// <summary>
    /// Filled by composition; if it is not composed, the first use on the worker throws, and the
    /// error is reported as Stopped with ErrorException.
    /// </summary>
    [Import]
    private IFileSystemProviderService FileSystemProviderService;

    /// <summary>
    /// Supplies the per-project context provider that answers CanDeleteNonEmpty and the node term
    /// used in the confirmation message.
    /// </summary>
    [Import]
    private IFileSystemContextInfoProviderService ContextInfoProviderService;

    /// <summary>
    /// Throws if a run is already active or no request is set; otherwise it returns at once and the
    /// result arrives later through Stopped on the worker thread.
    /// </summary>
    public void Start()
    {
        if (this.IsRunning || this.Parameters == null)
            throw new InvalidOperationException();

        // Set before the thread starts so that IsRunning is already true when Start returns; a
        // second Start right away therefore throws instead of starting another worker.
        this.isRunning = true;

        this.thread = new Thread(this.FileListRetrievalProcedure);
        this.thread.Start(this.Parameters);
    }

    #region Agent Stuffs

    private Thread thread;
    /// <summary>
    /// Volatile because the worker writes it while other threads read it through IsRunning and
    /// Cancel.
    /// </summary>
    private volatile bool isRunning;

    /// <summary>
    /// Builds the operation list in phases: creations (relate), file transfers (initial), deletions
    /// of virtual-directory files (following) and deletions of source containers (main). It then
    /// orders these phases into secondOperationItems.
    /// </summary>
    private void FileListRetrievalProcedure(object parameters)
    {
        this.isRunning = true;

        try
        {
            var request = (RenameFileListBuilderParameters)parameters;
            // Source and target share the request's project and service because a rename stays
            // inside one file system.
            var result = new FileBulkOperationParameters { OperationType = FileBulkOperationType.Rename,
                                                           SourceProject = request.Project,
                                                           SourceServiceName = request.ServiceName,
                                                           TargetProject = request.Project,
                                                           TargetServiceName = request.ServiceName };
            var thisSnapshot = new { Parameters = request, FileSystemProvider = this.FileSystemProviderService.GetProvider(request.Project, request.ServiceName) };

            var ContextInfoProvider = this.ContextInfoProviderService.GetProvider(thisSnapshot.Parameters.Project, thisSnapshot.Parameters.ServiceName);

            // secondOperationItems is the final ordered list; the other four collect one kind of
            // step each until the ordering below combines them.
            var secondOperationItems = new List<FileOperationParameters>();
            var relateOperationItems = new List<FileOperationParameters>();
            var mainOperationItems = new List<FileOperationParameters>();
            var initialOperationItems = new List<FileOperationParameters>();
            var followingOperationItems = new List<FileOperationParameters>();

            // A single file needs only one Move from the source ID to the target ID; no creations,
            // deletions or confirmation apply.
            if (thisSnapshot.FileSystemProvider.GetNodeByID(thisSnapshot.Parameters.SourceFileNodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.File)
                initialOperationItems.Add(new FileOperationParameters { OperationType = FileOperationType.Move,
                                                             SourceLocation = new FileOperationLocation { Project             = thisSnapshot.Parameters.Project,
                                                                                                            ServiceName           = thisSnapshot.Parameters.ServiceName,
                                                                                                            FileSystemNodeID      = thisSnapshot.Parameters.SourceFileNodeID },
                                                             TargetLocation = new FileOperationLocation { Project             = thisSnapshot.Parameters.Project,
                                                                                                          ServiceName           = thisSnapshot.Parameters.ServiceName,
                                                                                                          FileSystemNodeID      = thisSnapshot.Parameters.TargetFileNodeID } } );
            else
            {
                // The source also carries its type so it can sit in the same list as the retrieved
                // child containers; the target needs path and attributes only.
                var SourceNode          = thisSnapshot.FileSystemProvider.GetNodeByID(thisSnapshot.Parameters.SourceFileNodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.ID | FileSystemNodeProperties.Attributes | FileSystemNodeProperties.Type);
                var TargetNode         = thisSnapshot.FileSystemProvider.GetNodeByID(thisSnapshot.Parameters.TargetFileNodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.ID | FileSystemNodeProperties.Attributes);
                // When true, the whole source can be removed with one Delete, so files are copied
                // instead of moved and per-directory deletes are not needed.
                var SourceNodeDeletable        = ContextInfoProvider.CanDeleteNonEmpty(thisSnapshot.Parameters.SourceFileNodeID);
                // AllChildren with no type filter returns files and containers in one array, each
                // carrying the path, type, ID and attributes used below.
                var SourceNodeChildren         = thisSnapshot.FileSystemProvider.GetChildNodes(thisSnapshot.Parameters.SourceFileNodeID, new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
                                                                                                                                       NodeTypeFilter   = FileSystemNodeType.None,
                                                                                                                                       Flags            = FileSystemChildNodeRetrievalFlags.None }, FileSystemNodeProperties.Path | FileSystemNodeProperties.Type | FileSystemNodeProperties.ID | FileSystemNodeProperties.Attributes).ToArray();
                var SourceNodeDirectories = SourceNodeChildren.Where(node           => node.NodeType == FileSystemNodeType.Container).ToList();
                var fileNodeOperationItems = new List<FileOperationParameters>();

                // Putting the source first makes the loop below create the target root before any
                // nested directory, and makes the source part of the per-directory delete set.
                SourceNodeDirectories.Insert(0, SourceNode);

                // Either one Delete for the whole source, or one Delete per container, the source
                // included.
                if (SourceNodeDeletable)
                    fileNodeOperationItems.Add(new FileOperationParameters { OperationType = FileOperationType.Delete,
                                               SourceLocation = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                            ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                            FileSystemNodeID = thisSnapshot.Parameters.SourceFileNodeID } } );
                else
                    fileNodeOperationItems.AddRange(SourceNodeDirectories.Where(node => node.NodeType == FileSystemNodeType.Container)
                                                                         .Select(node => new FileOperationParameters { OperationType = FileOperationType.Delete,
                                                                                                                       SourceLocation = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                                                                                                    ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                                                                                                    FileSystemNodeID = node.ID } } ));

                // Orders the deletes by type and then by longer ID first; where a child's ID
                // extends its parent's ID, the child is deleted before its parent.
                mainOperationItems.AddRange(from node in fileNodeOperationItems orderby node.OperationType descending, node.SourceLocation.FileSystemNodeID.Length descending select node);


                var fileList = SourceNodeChildren.Where(node => node.NodeType != FileSystemNodeType.Container).ToArray();

                // Containers, the source included, that carry the VirtualDirectoryFile attribute;
                // these always get a CreateDirectory below.
                var reparsePoints = new HashSet<IFileSystemNode>(from node in SourceNodeDirectories where node.Attributes.HasFlag(FileSystemNodeAttributes.VirtualDirectoryFile) select node);
                // IDs of every node that has at least one child, built from each child's parent
                // ID; a directory missing here has no children.
                var nonEmptyDirectoryIDs = new HashSet<string>(from node in SourceNodeChildren select thisSnapshot.FileSystemProvider.GetParentNodeID(node.ID));

                foreach (var pathNode in SourceNodeDirectories)
                {
                    string targetNodeID;
                    FileSystemNodeAttributes pathAttributes;

                    // The source maps straight onto the requested target, whose attributes were
                    // already fetched.
                    if (pathNode == SourceNode)
                    {
                        targetNodeID = thisSnapshot.Parameters.TargetFileNodeID;
                        pathAttributes = TargetNode.Attributes;
                    }
                    else
                    {
                        // Maps a nested directory by its path relative to the source onto the
                        // target path. For example, a source at Docs, a child at Docs/a/b and a
                        // target at Files give Files/a/b, which is then looked up as a container
                        // ID.
                        var childRelativePath    = thisSnapshot.FileSystemProvider.GetRelativePathFromAbsolutePath(SourceNode.Path, pathNode.Path);
                        var absoluteChildPath = thisSnapshot.FileSystemProvider.GetAbsolutePathFromRelativePath(TargetNode.Path, childRelativePath);
                        targetNodeID = thisSnapshot.FileSystemProvider.GetNodeIDFromPath(absoluteChildPath, FileSystemNodeType.Container);
                        pathAttributes = thisSnapshot.FileSystemProvider.GetNodeByID(targetNodeID, FileSystemNodeProperties.Attributes).Attributes;
                    }

                    // A CreateDirectory is skipped only when the target directory is a virtual
                    // directory, the source directory has no VirtualDirectoryFile attribute, and
                    // it has at least one child.
                    if (!pathAttributes.HasFlag(FileSystemNodeAttributes.VirtualDirectory) || reparsePoints.Contains(pathNode) || !nonEmptyDirectoryIDs.Contains(pathNode.ID))
                        relateOperationItems.Add(new FileOperationParameters { OperationType     = FileOperationType.CreateDirectory,
                                                                               SourceLocation    = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                                                               ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                                                               FileSystemNodeID = targetNodeID } } );
                }

                // Regular files are mapped to the matching target path and transferred.
                // VirtualDirectoryFile nodes are not transferred: they get their own Delete when
                // per-directory deletes are used, and otherwise they go with the single source
                // Delete.
                foreach (var node in fileList)
                    if (!node.Attributes.HasFlag(FileSystemNodeAttributes.VirtualDirectoryFile))
                    {
                        var relativeChildPath    = thisSnapshot.FileSystemProvider.GetRelativePathFromAbsolutePath(SourceNode.Path, node.Path);
                        var absoluteChildPath = thisSnapshot.FileSystemProvider.GetAbsolutePathFromRelativePath(TargetNode.Path, relativeChildPath);
                        var childNodeID = thisSnapshot.FileSystemProvider.GetNodeIDFromPath(absoluteChildPath, FileSystemNodeType.File);

                        // Copy when the source will be deleted as a whole afterwards, and Move
                        // otherwise, so each file ends up only at the target.
                        initialOperationItems.Add(new FileOperationParameters { OperationType = SourceNodeDeletable ? FileOperationType.Copy : FileOperationType.Move,
                                                                                SourceLocation    = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                                                                ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                                                                FileSystemNodeID = node.ID },
                                                                                TargetLocation    = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                                                                ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                                                                FileSystemNodeID = childNodeID } } );
                    }
                    else
                        if (!SourceNodeDeletable)
                            followingOperationItems.Add(new FileOperationParameters { OperationType    = FileOperationType.Delete,
                                                                                      SourceLocation   = new FileOperationLocation { Project        = thisSnapshot.Parameters.Project,
                                                                                                                                     ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                                                                                     FileSystemNodeID = node.ID } } );


                #region Filtered Files Confirmation
                {
                    // The threshold comes from the request annotations; if it is missing, the
                    // value is null, the lifted comparison below is false, and no confirmation is
                    // asked.
                    var thresholdValue = thisSnapshot.Parameters.Annotations.GetValueOrDefault<int?>(ResourceStrings.GetResourceText(461353730));

                    // Counts the file transfers only. For example, a threshold of 100 and 120
                    // queued transfers raise the event, while 99 transfers do not.
                    if (initialOperationItems.Count >= thresholdValue)
                    {
                        var NodeTerms = ContextInfoProvider.GetFileSystemNodeTerm(thisSnapshot.Parameters.SourceFileNodeID, TermCompositionFlags.None).ToLower();
                        var args      = new RenameFileListBuilderConfirmationEventArgs { Message = ResourceStrings.GetResourceText(461353770) + NodeTerms + ResourceStrings.GetResourceText(461353946) };

                        // Raised synchronously on the worker thread, so a handler blocks the run
                        // until it returns; with no handler the run simply continues.
                        this.ConfirmationRequired?.Invoke(this, args);

                        // A cancelled confirmation ends the run with a cancelled Stopped and no
                        // result; the finally block still clears isRunning.
                        if (args.IsCancelled)
                        {
                            this.FireStopped(new FileBulkOperationPreparationStopEventArgs { IsCancelled = true });
                            return;
                        }
                    }
                }
                #endregion
            }


            #region Strong Name Resolution

            {
                // With this annotation present, everything is first sent to a temporary sibling of
                // the target and only then to its final place; without it, the plain ordering in
                // the else branch is used.
                if (thisSnapshot.Parameters.Annotations.ContainsKey(ResourceStrings.GetResourceText(461353887)))
                {
                    var TargetNodeInfo = thisSnapshot.FileSystemProvider.GetNodeByID(thisSnapshot.Parameters.TargetFileNodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.ID);
                    // The temporary name embeds a new GUID so that each run gets its own temporary
                    // location.
                    var ExchangeName      = ResourceStrings.GetResourceText(461353913) + Guid.NewGuid().ToString(ResourceStrings.GetResourceText(461344893)) + ResourceStrings.GetResourceText(461353899);
                    // Places the temporary location inside the target's parent, next to the
                    // target.
                    var ResolvedPath = thisSnapshot.FileSystemProvider.GetAbsolutePathFromRelativePath(thisSnapshot.FileSystemProvider.GetNodeByID(thisSnapshot.FileSystemProvider.GetParentNodeID(TargetNodeInfo.ID), FileSystemNodeProperties.Path).Path, ExchangeName);
                    // The temporary directory creations are re-pointed from under the target to
                    // under the temporary location. This sequence is evaluated lazily, so
                    // ResolveNode runs again when the cleanup list below enumerates it.
                    var temporaryRenameItems = relateOperationItems.Select(node => new FileOperationParameters
                    {
                        OperationType   = node.OperationType,
                        SourceLocation  = new FileOperationLocation { Project          = thisSnapshot.Parameters.Project,
                                                                      ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                      FileSystemNodeID = ResolveNode(thisSnapshot.FileSystemProvider, TargetNodeInfo.Path, ResolvedPath, node.SourceLocation.FileSystemNodeID) } });
                    // Keeps each transfer's source but re-points its target into the temporary
                    // location; ToList keeps these objects fixed for the index-matched loop below.
                    var temporaryMoveItems = initialOperationItems.Select(node => new FileOperationParameters
                    {
                        OperationType   = node.OperationType,
                        SourceLocation  = node.SourceLocation,
                        TargetLocation  = new FileOperationLocation { Project          = thisSnapshot.Parameters.Project,
                                                                      ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                      FileSystemNodeID = ResolveNode(thisSnapshot.FileSystemProvider, TargetNodeInfo.Path, ResolvedPath, node.TargetLocation.FileSystemNodeID) } }).ToList();

                    // First phase: create the temporary directories, move or copy files into them,
                    // then run the virtual-file deletes and the source deletes.
                    secondOperationItems.AddRange(temporaryRenameItems);
                    secondOperationItems.AddRange(FilterInitialOperationItems(thisSnapshot.Parameters, temporaryMoveItems));
                    secondOperationItems.AddRange(FilterInitialOperationItems(thisSnapshot.Parameters, followingOperationItems));
                    secondOperationItems.AddRange(mainOperationItems);

                    // Mutates the original transfer items so that the second phase starts from
                    // where the first phase put each file; this relies on both lists keeping the
                    // same order.
                    for (var index = 0; index < initialOperationItems.Count; index++)
                        initialOperationItems[index].SourceLocation = temporaryMoveItems[index].TargetLocation;

                    // Deletes the temporary directories in reverse creation order, so nested ones
                    // go before the temporary root that was created first.
                    var temporaryCleanupItems = temporaryRenameItems.Select(node => new FileOperationParameters
                    {
                        OperationType   = FileOperationType.Delete,
                        SourceLocation  = new FileOperationLocation { Project          = thisSnapshot.Parameters.Project,
                                                                      ServiceName      = thisSnapshot.Parameters.ServiceName,
                                                                      FileSystemNodeID = node.SourceLocation.FileSystemNodeID } }).Reverse();

                    // Second phase: create the real target directories, transfer the files from
                    // the temporary location, then remove the temporary directories.
                    secondOperationItems.AddRange(relateOperationItems);
                    secondOperationItems.AddRange(initialOperationItems);
                    secondOperationItems.AddRange(temporaryCleanupItems);
                }
                else
                {
                    // Without the annotation: create directories, transfer files, delete
                    // virtual-directory files, then delete the source containers.
                    secondOperationItems.AddRange(relateOperationItems);
                    secondOperationItems.AddRange(FilterInitialOperationItems(thisSnapshot.Parameters, initialOperationItems));
                    secondOperationItems.AddRange(FilterInitialOperationItems(thisSnapshot.Parameters, followingOperationItems));
                    secondOperationItems.AddRange(mainOperationItems);
                }

                // The ID is null when the source has no parent, and the extra step below is
                // skipped.
                var SourceNodeparent = thisSnapshot.FileSystemProvider.GetParentNodeID(thisSnapshot.Parameters.SourceFileNodeID);

                if (SourceNodeparent != null)
                {
                    var SourceNodeParentInfo = thisSnapshot.FileSystemProvider.GetNodeByID(SourceNodeparent, FileSystemNodeProperties.Attributes);

                    // When the source's parent is a virtual directory and the target ends up under
                    // a different parent, judged by normalized ID comparison, the parent gets a
                    // final CreateDirectory.
                    if (SourceNodeParentInfo.Attributes.HasFlag(FileSystemNodeAttributes.VirtualDirectory) && !FileSystemProviderExtensions.CompareNodesByID(thisSnapshot.FileSystemProvider, SourceNodeparent, thisSnapshot.FileSystemProvider.GetParentNodeID(thisSnapshot.Parameters.TargetFileNodeID), IDComparisonType.Normalized))
                        secondOperationItems.Add(new FileOperationParameters { OperationType     = FileOperationType.CreateDirectory, SourceLocation = new FileOperationLocation { Project          = thisSnapshot.Parameters.Project,
                                                                                                                                                                                       ServiceName        = thisSnapshot.Parameters.ServiceName,
                                                                                                                                                                                       FileSystemNodeID   = SourceNodeparent } } );
                }

                // Fired on the worker thread before the finally block runs, so handlers still see
                // IsRunning as true; calling Start from a Stopped handler throws.
                result.OperationItems = secondOperationItems.ToArray();

                this.FireStopped(new FileBulkOperationPreparationStopEventArgs { Result = result }); 
            }

            #endregion
        }
        catch (ThreadAbortException)
        {
            // Reached when Cancel aborts the thread; the run is reported as cancelled rather than
            // as an error.
            this.FireStopped(new FileBulkOperationPreparationStopEventArgs { IsCancelled = true }); 
            return;
        }
        catch (Exception exception)
        {
            // Any other failure, including one from a provider call or a confirmation handler, is
            // reported through Stopped instead of escaping the thread.
            this.FireStopped(new FileBulkOperationPreparationStopEventArgs { ErrorException = exception }); 
            return;
        }
        finally
        {
            // Runs on every exit path, including the cancelled confirmation, so a later Start can
            // succeed.
            this.isRunning = false;
        }
    }

    /// <summary>
    /// Returns the ID of the node at the matching position under newBasePath, keeping the original
    /// node type. For example, with a base Docs, a new base Tmp and a node at Docs/a/x.txt, the
    /// lookup is for Tmp/a/x.txt.
    /// </summary>
    static private string ResolveNode(IFileSystemProvider provider, string baseNodePath, string newBasePath, string nodeID)
    {
        var filter = provider.GetNodeByID(nodeID, FileSystemNodeProperties.Path | FileSystemNodeProperties.Type);
        string resultPath;

        // The base node itself maps directly onto the new base, because a relative path from a
        // path to itself is not built; the match ignores case.
        if (baseNodePath.Equals(filter.Path, StringComparison.OrdinalIgnoreCase))
            resultPath = newBasePath;
        else
        {
            var relativePath = provider.GetRelativePathFromAbsolutePath(baseNodePath, filter.Path);
            resultPath    = provider.GetAbsolutePathFromRelativePath(newBasePath, relativePath);
        }

        return provider.GetNodeIDFromPath(resultPath, filter.NodeType);
    }

    /// <summary>
    /// Returns the items unchanged when there are none or one, or when the request lacks the
    /// grouping annotation. Otherwise it returns one item in Multiple mode holding all of them.
    /// </summary>
    static private IEnumerable<FileOperationParameters> FilterInitialOperationItems(RenameFileListBuilderParameters parameters, IList<FileOperationParameters> items)
    {
        if (items.Count <= 1 || !parameters.Annotations.ContainsKey(ResourceStrings.GetResourceText(461353552)))
            return items;

        // The group takes the first item's operation type and the request's source and target
        // nodes. For example, three Move items become one Move item whose Operations holds those
        // three.
        var optimizedModeItem = new FileOperationParameters { Mode = FileOperationMode.Multiple,
                                                                OperationType = items[0].OperationType,
                                                                SourceLocation = new FileOperationLocation { Project             = parameters.Project,
                                                                                                             ServiceName           = parameters.ServiceName,
                                                                                                             FileSystemNodeID      = parameters.SourceFileNodeID },
                                                                TargetLocation = new FileOperationLocation { Project             = parameters.Project,
                                                                                                             ServiceName           = parameters.ServiceName,
                                                                                                             FileSystemNodeID      = parameters.TargetFileNodeID },
                                                                Operations     = items.ToArray() };

        return new[] { optimizedModeItem };
    }
    #endregion

    #region IRenameFileListBuilder

    /// <summary>
    /// Does nothing when no run is active; otherwise it aborts the worker, which then reports a
    /// cancelled Stopped from its catch block.
    /// </summary>
    public void Cancel()
    {
        if (!this.IsRunning)
            return;
        
        this.thread.Abort ( );
    }

    /// <summary>
    /// True from Start until the worker's finally block, and also while Stopped handlers run.
    /// </summary>
    public bool IsRunning => this.isRunning;

    /// <summary>
    /// Raises Stopped on whatever thread calls it, which here is always the worker thread.
    /// </summary>
    private void FireStopped(FileBulkOperationPreparationStopEventArgs eventArgs)
    {
        this.Stopped?.Invoke(this, eventArgs); 
    }

    /// <summary>
    /// Carries exactly one of Result, IsCancelled or ErrorException for each run.
    /// </summary>
    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    /// <summary>
    /// Handlers set IsCancelled on the arguments to stop the run before any result is built.
    /// </summary>
    public event EventHandler<RenameFileListBuilderConfirmationEventArgs> ConfirmationRequired;

    /// <summary>
    /// Always Rename, matching the OperationType written into every result.
    /// </summary>
    public Nullable<FileBulkOperationType> OperationType => FileBulkOperationType.Rename;
    #endregion
}
