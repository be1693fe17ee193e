/*
 * Turns a set of node IDs chosen for deletion into a tree of file operations for one project and
 * service. BuildAsync puts each ID into one of three cases: a file to delete, a folder the
 * provider deletes whole, or a folder it must expand into its files and then its folders, deepest
 * first. The resulting Delete operations come first, files before folder groups, and each kind is
 * bundled into one parallel operation when there is more than one. Unless the caller opts out by
 * annotation, the parents of the chosen nodes are then reduced to the deepest of each chain and
 * appended as CreateDirectory operations.
 */
using JalvaDor.Contracts.Collections.Generic;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Structure for file system bulk item listing.
/// </summary>
internal sealed partial class DeletionFileListPlanner
{
    /// <summary>
    /// Filled by MEF composition, so the instance must be composed before BuildAsync runs. The Lazy
    /// wrapper means the service is only resolved when BuildAsync reads Value.
    /// </summary>
    [Import]
    private Lazy<IFileSystemProviderService> m_fileSystemProviderService = null;

    /// <summary>
    /// Answers per-node capability questions, notably whether a folder can be deleted together with
    /// its contents in one call.
    /// </summary>
    [Import]
    private Lazy<IFileSystemContextInfoProviderService> m_contextInfoProviderService = null;

    public async Task<FileBulkOperationParameters> BuildAsync(DeletionFileListBuilderParameters parameters, CancellationToken token)
    {
        FileBulkOperationParameters output = new FileBulkOperationParameters()
        {
            OperationType = FileBulkOperationType.FileListingModification,
            SourceProject = parameters.Project,
            SourceServiceName = parameters.ServiceName,
        };

        IFileSystemProvider provider = m_fileSystemProviderService.Value.GetProvider(parameters.Project, parameters.ServiceName);
        IFileSystemContextInfoProvider infoProvider = m_contextInfoProviderService.Value.GetProvider(parameters.Project, parameters.ServiceName);

        bool calculateFolders = true;
        // Only the exact string CalculateFolderCount_No turns parent collection off. A missing
        // annotation, or a value of any other type, keeps it on.
        if (parameters.Annotations.TryGetValue(BulkFileListBuilderAnnotations.CalculateFolderCount, out object cfc) && (cfc as string) == BulkFileListBuilderAnnotations.CalculateFolderCount_No)
            calculateFolders = false;

        List<string> allFolders = new List<string>();
        List<string[]> emptyFolders = new List<string[]>();
        // An ordinal set, so a parent shared by many chosen nodes is fetched only once in the
        // final phase.
        HashSet<string> parentFolders = new HashSet<string>(StringComparer.Ordinal);

        foreach (string guid in parameters.FilesNodeIDs)
        {
            if (calculateFolders)
            {
                string parentNodeID = provider.GetParentNodeID(guid);
                if (parentNodeID != null)
                    parentFolders.Add(parentNodeID);
            }

            IFileSystemNode node = await provider.GetNodeByIDAsync(guid, FileSystemNodeProperties.Type, token).ConfigureAwait(false);
            if (node.NodeType == FileSystemNodeType.File)
            {
                // allFolders receives file IDs: a chosen file here, and files found by expansion
                // below. Each one later becomes its own delete operation.
                allFolders.Add(guid);
                continue;
            }

            // test for provider-side recursive deletion
            if (infoProvider.CanDeleteNonEmpty(guid))
            {
                // A one-element group, because the provider removes this folder with its contents
                // and no listing is needed.
                emptyFolders.Add(new string[] { guid });
                continue;
            }

            FileSystemNodeProperties nodeProperties = FileSystemNodeProperties.Attributes | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type;
            FileSystemChildNodeRetrievalOptions retrievalOptions = new FileSystemChildNodeRetrievalOptions()
            {
                RetrievalMode = FileSystemChildNodeRetrievalMode.Recursive,
                Flags = FileSystemChildNodeRetrievalFlags.IgnoreHiddenFiles,
            };

            // Hidden files are skipped by this listing, so they appear in no group.
            List<IFileSystemNode> innerNodes = await provider.GetChildNodesListAsync(guid, retrievalOptions, nodeProperties, token).ConfigureAwait(false);
            token.ThrowIfCancellationRequested();

            // prune 
            foreach (IFileSystemNode parent in new HashSet<IFileSystemNode>(innerNodes.Where(x => x.NodeType == FileSystemNodeType.Folder && infoProvider.CanDeleteNonEmpty(x.ID))))
            {
                // Every other node under a folder that can be deleted non-empty is dropped,
                // because deleting that folder covers them. The separator suffix spares siblings
                // that share a prefix: for "/r/d", "/r/d/f.txt" is removed but "/r/dx" stays. The
                // set is built before the loop, so removals do not disturb it, and i-- keeps the
                // index on the element that slid into the freed slot.
                string parentPath = parent.Path.TrimEnd(provider.DirectorySeparatorChar) + provider.DirectorySeparatorChar;

                for (int i = 0; i < innerNodes.Count; i++)
                {
                    IFileSystemNode nested = innerNodes[i];
                    if (nested == parent)
                        continue;

                    if (nested.Path.StartsWith(parentPath, provider.PathComparisonType))
                        innerNodes.RemoveAt(i--);
                }
            }

            List<IFileSystemNode> allParents = new List<IFileSystemNode>();
            foreach (IFileSystemNode sub in innerNodes)
            {
                if (sub.NodeType == FileSystemNodeType.File)
                    allFolders.Add(sub.ID);
                else
                    allParents.Add(sub);
            }

            // test if self is there
            node = await provider.GetNodeByIDAsync(guid, FileSystemNodeProperties.Attributes | FileSystemNodeProperties.Path | FileSystemNodeProperties.Parent, token).ConfigureAwait(false);
            // The chosen folder is re-read with its attributes and added only if it still reports
            // Directory. It then sorts after its contents.
            if ((node.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                allParents.Add(node);

            // Longest paths come first, so children precede their parents: "/r/a/b", then "/r/a",
            // then "/r". Each folder is therefore reached after everything under it.
            string[] allParentsIDs = allParents.OrderByDescending(x => x.Path.Length).Select(x => x.ID).ToArray();

            // When expansion found no folder and the node itself is not a directory, no group is
            // added.
            if (allParentsIDs.Length > 0)
                emptyFolders.Add(allParentsIDs);
        }

        // convert list into tasks
        List<FileOperationParameters> allOperations = new List<FileOperationParameters>();

        // files are converted as they are
        List<FileOperationParameters> filesOperations = new List<FileOperationParameters>(allFolders.Count);
        // Each file ID maps to one operation. Two or more become children of a single Parallel
        // Delete; zero or one is added directly.
        filesOperations.AddRange(allFolders.Select(CreateOperation));
        if (filesOperations.Count > 1)
        {
            FileOperationParameters fop = new FileOperationParameters()
            {
                Mode = FileOperationMode.Parallel,
                OperationType = FileOperationType.Delete,
                SourceLocation = new FileOperationLocation()
                {
                    Project = parameters.Project,
                    ServiceName = parameters.ServiceName
                },
                Operations = filesOperations.ToArray()
            };

            allOperations.AddRange(new FileOperationParameters[] { fop });
        }
        else
            allOperations.AddRange(filesOperations);

        List<FileOperationParameters> foldersOperations = new List<FileOperationParameters>(emptyFolders.Count);
        // Each group, not each folder, becomes one operation. Parallelism therefore applies
        // between groups, while the deepest-first order stays inside a group's array.
        foldersOperations.AddRange(emptyFolders.Select(CreateOperation));
        if (foldersOperations.Count > 1)
        {
            FileOperationParameters fop = new FileOperationParameters()
            {
                Mode = FileOperationMode.Parallel,
                OperationType = FileOperationType.Delete,
                SourceLocation = new FileOperationLocation()
                {
                    Project = parameters.Project,
                    ServiceName = parameters.ServiceName
                },
                Operations = foldersOperations.ToArray()
            };

            allOperations.AddRange(new FileOperationParameters[] { fop });
        }
        else
            allOperations.AddRange(foldersOperations);

        token.ThrowIfCancellationRequested();

        if (parentFolders.Count > 0)
        {
            List<IFileSystemNode> allNodes = new List<IFileSystemNode>();
            foreach (string guid in parentFolders)
            {
                IFileSystemNode node = await provider.GetNodeByIDAsync(guid, FileSystemNodeProperties.Attributes | FileSystemNodeProperties.Path | FileSystemNodeProperties.Parent, token).ConfigureAwait(false);
                // Parents are re-read and kept only if they still report the Directory attribute.
                if ((node.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    allNodes.Add(node);

                token.ThrowIfCancellationRequested();
            }

            // Sorting by path in descending order prepares the walk below, which keeps the deepest
            // path of each chain.
            allNodes = allNodes.OrderByDescending(x => x.Path).ToList();
            if (allNodes.Count > 0)
            {
                string currentPath = allNodes[0].Path;

                // prune 
                for (int i = 1; i < allNodes.Count; i++)
                {
                    string parentPath = allNodes[i].Path.TrimEnd(provider.DirectorySeparatorChar) + provider.DirectorySeparatorChar;
                    // An entry is dropped when the kept path before it lies under it. For "/x",
                    // "/a/b/c", "/a/b": "/x" is kept. "/a/b/c" is not under "/x/", so it becomes
                    // current as "/a/b/c/". "/a/b" is removed because "/a/b/c/" starts with
                    // "/a/b/".
                    if (currentPath.StartsWith(parentPath))
                        allNodes.RemoveAt(i--);
                    else
                        currentPath = parentPath;
                }

                List<FileOperationParameters> pOp = new List<FileOperationParameters>(parentFolders.Count);
                pOp.AddRange(allNodes.Select(CalculateParentParameters));
                // The remaining parents become CreateDirectory operations appended after every
                // delete. Two or more share one Parallel parent.
                if (pOp.Count > 1)
                {
                    FileOperationParameters fop = new FileOperationParameters()
                    {
                        Mode = FileOperationMode.Parallel,
                        OperationType = FileOperationType.CreateDirectory,
                        SourceLocation = new FileOperationLocation()
                        {
                            Project = parameters.Project,
                            ServiceName = parameters.ServiceName
                        },
                        Operations = pOp.ToArray()
                    };

                    allOperations.AddRange(new FileOperationParameters[] { fop });
                }
                else
                    allOperations.AddRange(pOp);
            }
        }

        // OperationItems holds file deletes, then folder deletes, then parent creation. Any of
        // these may be absent.
        output.OperationItems = allOperations.ToArray();
        return output;
    }
}
