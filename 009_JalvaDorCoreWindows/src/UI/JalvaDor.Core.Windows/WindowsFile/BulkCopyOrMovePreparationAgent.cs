/*
 * Builds a flat list of move operations on a background thread and reports it through the Stopped
 * event. Each source node named in Parameters is resolved through the local file system provider
 * and renamed if a new name is given. A container is expanded to its descendant files. Each file's
 * path relative to the source base container is re-rooted under the target base container to get
 * its target node ID. Parameters must be set before Start; Cancel aborts the worker. The IsRunning
 * flag is shared between the caller and the worker thread.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Contracts.Files.Operations;

internal sealed class BulkCopyOrMovePreparationAgent : IUniformCopyOrMoveFileListBuilder, IFileBulkOperationPreparationAgent
{
    /// <summary>
    /// Start hands this value to the worker as its thread state, so setting Parameters later does
    /// not affect a build that is already running.
    /// </summary>
    private UniformBulkCopyOrMoveParameters _parameters;
    private Thread _workerThread;
    /// <summary>
    /// Written on the worker thread and read on the caller's thread through IsRunning, hence
    /// volatile.
    /// </summary>
    private volatile bool _isRunning;

    /// <summary>
    /// Filled in by composition; if it is missing, BuildFileList fails with an exception that is
    /// reported as ErrorException.
    /// </summary>
    [Import]
    private ILocalFileSystemService _localFileSystemService;

    public UniformBulkCopyOrMoveParameters Parameters
    {
        get
        {
            return _parameters;
        }

        set
        {
            _parameters = value;
        }
    }
    
    public void Start()
    {
        if (IsRunning || Parameters == null)
        {
            throw new InvalidOperationException();
        }

        // The flag is set before the thread exists, so a second Start made before the worker
        // begins already sees IsRunning and throws.
        _isRunning = true;

        lock (this)
        {
            _workerThread = new Thread(BuildFileList);
            _workerThread.Start(Parameters);
        }
    }

    private void BuildFileList(object state)
    {
        _isRunning = true;

        try
        {
            var parameters = (UniformBulkCopyOrMoveParameters)state;

            var result = new FileBulkOperationParameters
            {
                OperationType = FileBulkOperationType.Move,
                SourceProject = parameters.SourceProject,
                SourceServiceName = parameters.SourceServiceName,
                TargetProject = parameters.TargetProject,
                TargetServiceName = parameters.TargetServiceName
            };

            var localFileSystemProvider = _localFileSystemService.GetProvider();
            var sourceBaseContainerPath =
                localFileSystemProvider.GetNodeByID(parameters.SourceBaseContainerNodeID,
                    FileSystemNodeProperties.Path).Path;
            var targetBaseContainerPath =
                localFileSystemProvider.GetNodeByID(parameters.TargetBaseContainerNodeID,
                    FileSystemNodeProperties.Path).Path;
            var fileOperationParameters = new List<FileOperationParameters>(parameters.SourceFilesNodeIDsHint.Length);

            foreach (var sourceFileNodeID in parameters.SourceFilesNodeIDsHint)
            {
                var fileNodeInformationList = new List<NodeInfo>();
                var fileNodeInformation = NodeInfo.Create(localFileSystemProvider.GetNodeByID(sourceFileNodeID, FileSystemNodeProperties.ID | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type));

                // When there is no entry, newName is left null, and the container branch below
                // uses that to skip rebasing.
                if (parameters.NewNodeNamesBySourceID.TryGetValue(sourceFileNodeID, out var newName))
                {
                    ChangePathName(localFileSystemProvider, fileNodeInformation, newName);
                }

                // Add the files contained in this directory.
                if (fileNodeInformation.Type == FileSystemNodeType.Container)
                {
                    // Only descendant files come back, at every depth, so subdirectories never
                    // become move items of their own.
                    var childNodes =
                        localFileSystemProvider.GetChildNodes(sourceFileNodeID,
                            new FileSystemChildNodeRetrievalOptions
                            {
                                RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
                                NodeTypeFilter = FileSystemNodeType.File
                            }, FileSystemNodeProperties.ID | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type).Select(fileNode => NodeInfo.Create(fileNode)).ToArray();

                    // After a rename, each child path is rebased onto the new directory path. For
                    // example, C:\A\Old\x\f.txt relative to C:\A\Old is x\f.txt, which becomes
                    // C:\A\New\x\f.txt, and the ID is recomputed. OriginalID still names the file
                    // on disk.
                    if (newName != null)
                    {
                        foreach (var item in childNodes)
                        {
                            var relativePath = localFileSystemProvider.GetRelativePathFromAbsolutePath(
                                fileNodeInformation.OriginalPath, item.OriginalPath);
                            item.Path =
                                localFileSystemProvider.GetAbsolutePathFromRelativePath(fileNodeInformation.Path,
                                    relativePath);
                            item.ID = localFileSystemProvider.GetNodeIDFromPath(item.Path, item.Type);
                        }
                    }

                    fileNodeInformationList.AddRange(childNodes);
                }
                else
                {
                    fileNodeInformationList.Add(fileNodeInformation);
                }

                // The target is computed from the possibly renamed Path, while the source uses
                // OriginalID. For example, with source base C:\S, target base C:\T and file
                // C:\S\Dir\f.txt, the relative path is Dir\f.txt and the target is C:\T\Dir\f.txt.
                foreach (var childNode in fileNodeInformationList)
                {
                    var relativePathFromSourceToChild = localFileSystemProvider.GetRelativePathFromAbsolutePath(
                        sourceBaseContainerPath, childNode.Path);
                    var computedAbsoluteTargetPath = localFileSystemProvider.GetAbsolutePathFromRelativePath(
                        targetBaseContainerPath, relativePathFromSourceToChild);
                    var computedTargetNodeID =
                        localFileSystemProvider.GetNodeIDFromPath(computedAbsoluteTargetPath, childNode.Type);
                    fileOperationParameters.Add(new FileOperationParameters
                    {
                        OperationType = FileOperationType.Move,
                        SourceLocation = new FileOperationLocation
                        {
                            Project = parameters.SourceProject,
                            ServiceName = parameters.SourceServiceName,
                            FileSystemNodeID = childNode.OriginalID
                        },
                        TargetLocation = new FileOperationLocation
                        {
                            Project = parameters.TargetProject,
                            ServiceName = parameters.TargetServiceName,
                            FileSystemNodeID = computedTargetNodeID
                        }
                    });
                }

                // A container's CreateDirectory item is added after its files' move items and
                // carries only a source location. When the container was renamed, that location
                // holds the renamed ID.
                if (fileNodeInformation.Type == FileSystemNodeType.Container)
                {
                    fileOperationParameters.Add(new FileOperationParameters
                    {
                        OperationType = FileOperationType.CreateDirectory,
                        SourceLocation = new FileOperationLocation
                        {
                            Project = parameters.SourceProject,
                            ServiceName = parameters.SourceServiceName,
                            FileSystemNodeID = fileNodeInformation.ID
                        }
                    });
                }
            }

            result.OperationItems = fileOperationParameters.ToArray();

            OnStopped(new FileBulkOperationPreparationStopEventArgs
            {
                Result = result
            });
        }
        catch(ThreadAbortException)
        {
            OnStopped(new FileBulkOperationPreparationStopEventArgs
            {
                IsCancelled = true
            });
        }
        catch(Exception ex)
        {
            OnStopped(new FileBulkOperationPreparationStopEventArgs
            {
                ErrorException = ex
            });
        }
        finally
        {
            _isRunning = false;
        }
    }

    /// <summary>
    /// Computes a sibling path under the same parent, e.g. C:\A\Old with name New becomes C:\A\New,
    /// and updates only ID and Path. It does nothing when the ID or name is empty or the provider
    /// is null.
    /// </summary>
    private void ChangePathName(IFileSystemProvider provider, NodeInfo fileNode, string newName)
    {
        if (string.IsNullOrEmpty(fileNode.ID) || string.IsNullOrEmpty(newName) || provider == null) {
            return;
        }

        var parentNodeID = provider.GetParentNodeID(fileNode.ID);
        var parentNodeAbsPath = provider.GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
        var newAbsPath = provider.GetAbsolutePathFromRelativePath(parentNodeAbsPath, newName);
        var newNodeID = provider.GetNodeIDFromPath(newAbsPath, fileNode.Type);

        fileNode.Path = newAbsPath;
        fileNode.ID = newNodeID;
    }

    /// <summary>
    /// Does nothing when no build is running. Otherwise it aborts the worker, which BuildFileList
    /// catches and reports as a cancellation. The lock is the same one Start takes while creating
    /// the thread.
    /// </summary>
    public void Cancel()
    {
        if (!IsRunning)
        {
            return;
        }

        lock (this)
        {
            _workerThread.Abort();
        }
    }

    public bool IsRunning
    {
        get
        {
            return _isRunning;
        }
    }

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    /// <summary>
    /// Handlers run on whichever thread calls this, which for every call in this class is the
    /// worker thread.
    /// </summary>
    private void OnStopped(FileBulkOperationPreparationStopEventArgs e)
    {
        Stopped?.Invoke(this, e);
    }

    public FileBulkOperationType? OperationType => FileBulkOperationType.Move;

    /// <summary>
    /// A mutable copy of a node. The Original fields keep the node as it was read, while ID and
    /// Path may be rewritten by a rename.
    /// </summary>
    private sealed class NodeInfo
    {
        public string ID { get; set; }
        public string OriginalID { get; set; }
        public string NetworkPath { get; set; }
        public string OriginalPath { get; set; }
        public string Path { get; set; }
        public FileSystemNodeType Type { get; set; }

        public static NodeInfo Create(IFileSystemNode node)
        {
            return new NodeInfo
            {
                ID = node.ID,
                OriginalID = node.ID,
                OriginalPath = node.Path,
                Path = node.Path,
                Type = node.NodeType
            };
        }
    }
}
