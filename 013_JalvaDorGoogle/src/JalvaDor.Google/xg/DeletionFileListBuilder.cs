/*
 * Turns a list of selected node IDs into a delete plan for one project and service. Each selected
 * file becomes a plain removal. A container the context provider can delete while non-empty
 * becomes a one-path group. Any other container is listed, pruned to subtree roots
 * (IsSubtreeRoot), and split into file removals plus a deepest-first group of container paths.
 * Unless an annotation turns it off, the parents of the selected nodes are also gathered, and the
 * read-only ones become normalized removals. The result holds removals, then hierarchical groups,
 * then normalized removals, and each kind is wrapped in a parallel group when it has more than one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

internal sealed partial class DeletionFileListBuilder
{
    [Import]
    private Lazy<IFileSystemProviderService> fileSystemProviderService;
    [Import]
    private Lazy<IFileSystemContextInfoProviderService> contextInfoProviderService;
    public async Task<FileBulkOperationParameters> BuildDeletionFileListAsync(
        DeletionFileListBuilderParameters parameters,
        CancellationToken cancellationToken)
    {
        var result = new FileBulkOperationParameters {
            OperationType = FileBulkOperationType.Delete,
            SourceProject = parameters.Project,
            SourceServiceName = parameters.ServiceName
        };

        var provider =
            fileSystemProviderService.Value.GetProvider(parameters.Project, parameters.ServiceName);

        var contextInfoProvider =
            contextInfoProviderService.Value.GetProvider(parameters.Project, parameters.ServiceName);

        // Parent collection is on by default. It is switched off only when the annotations hold
        // the first resource key with a string value equal to the second resource string.
        var collectParents = true;

        if (parameters.Annotations.TryGetValue(ResourceStrings.ml(
                    -421967827),
                out object annotation) && annotation as string ==
            ResourceStrings.ml(-421967808))
        {
            collectParents = false;
        }

        var dataContainerIDs = new List<string>();
        var hierarchicalGroups = new List<string[]>();

        // The ordinal set keeps one entry for a parent shared by several selected nodes.
        var parentNodeIDs =
            new HashSet<string>(StringComparer.Ordinal);

        var nodeIDs = parameters.FilesNodeIDs;

        for (var i = 0; i < nodeIDs.Length; i++)
        {
            var nodeID = nodeIDs[i];

            if (collectParents)
            {
                var parentNodeID =
                    provider.GetParentNodeID(nodeID);

                if (parentNodeID != null)
                {
                    parentNodeIDs.Add(parentNodeID);
                }
            }

            // Only the node type is fetched here, which is enough to tell a file from a container.
            var node =
                await provider.GetNodeByIDAsync(nodeID,
                    FileSystemNodeProperties.Type,
                    cancellationToken).ConfigureAwait(false);

            if (node.NodeType ==
                FileSystemNodeType.File)
            {
                dataContainerIDs.Add(nodeID);
                continue;
            }

            // This container is removed as a single path, without listing its children.
            if (contextInfoProvider.CanDeleteNonEmpty(nodeID))
            {
                hierarchicalGroups.Add(new[] {
                    nodeID
                });

                continue;
            }

            var childNodeProperties =
                FileSystemNodeProperties.ID |
                FileSystemNodeProperties.Type |
                FileSystemNodeProperties.Path;

            // Placeholder files that stand for directories are included. The pruning below
            // compares paths at several depths within this list.
            var retrievalOptions =
                new FileSystemChildNodeRetrievalOptions {
                    RetrievalMode =
                        FileSystemChildNodeRetrievalMode.
                            AllChildren,
                    Flags =
                        FileSystemChildNodeRetrievalFlags.
                            IncludeDirPlaceholdingFiles
                };

            var childNodes = await
                provider.
                    GetChildNodesListAsync(nodeID, retrievalOptions, childNodeProperties,
                        cancellationToken).
                    ConfigureAwait(false);

            // Cancellation is checked after the listing call and before the list is reworked.
            cancellationToken.ThrowIfCancellationRequested();

            // For each distinct subtree root, every other node whose path lies under the root is
            // dropped, because removing the root covers it. For example, root "a/b/" trims to
            // "a/b" with prefix "a/b/", so "a/b/c.txt" is removed but "a/bc" is kept. The trailing
            // separator prevents matches on names that merely share a prefix. The comparison uses
            // the provider's PathComparisonType. The j-- after RemoveAt keeps the loop from
            // skipping the element that shifts into the freed index.
            foreach (var rootNode in
                new HashSet<IFileSystemNode>(childNodes.Where(childNode =>
                    IsSubtreeRoot(parameters, contextInfoProvider, childNode))))
            {
                var rootPath =
                    rootNode.Path.TrimEnd(
                        new[] {
                            provider.DirectorySeparatorChar
                        });

                var rootPrefix =
                    rootPath + provider.DirectorySeparatorChar;

                for (var j = 0; j < childNodes.Count; j++)
                {
                    var otherNode = childNodes[j];

                    if (otherNode != rootNode &&
                        otherNode.Path.StartsWith(rootPrefix,
                            provider.PathComparisonType))
                    {
                        childNodes.RemoveAt(j--);
                    }
                }
            }

            // Files left after pruning are deleted individually, and everything else is deleted as
            // a container path.
            var containerNodes = new List<IFileSystemNode>();

            foreach (var childNode in childNodes)
            {
                if (childNode.NodeType ==
                    FileSystemNodeType.File)
                {
                    dataContainerIDs.Add(childNode.ID);
                    continue;
                }

                containerNodes.Add(childNode);
            }

            var selfNodeProperties =
                FileSystemNodeProperties.ID |
                FileSystemNodeProperties.Path |
                FileSystemNodeProperties.Attributes;

            // The selected node is fetched again with Path and Attributes. It joins its own group
            // only when it is not read-only, so a read-only container has its contents removed but
            // not itself.
            var selfNode =
                await provider.
                    GetNodeByIDAsync(nodeID, selfNodeProperties, cancellationToken).
                    ConfigureAwait(false);

            if (!((selfNode.Attributes &
                   FileSystemNodeAttributes.Readonly) ==
                  FileSystemNodeAttributes.Readonly))
            {
                containerNodes.Add(selfNode);
            }

            // Longest path first puts descendants ahead of their ancestors, e.g. "a/b/c" before
            // "a/b". An empty list adds no group.
            var orderedPaths =
                from path in
                    (from containerNode in containerNodes
                     orderby containerNode.Path.Length descending
                     select containerNode.Path).ToArray()
                select path;

            if (orderedPaths.Any())
            {
                hierarchicalGroups.Add(orderedPaths.ToArray());
            }
        }

        var operations =
            new List<FileOperationParameters>();

        var removalOperations =
            new List<FileOperationParameters>(dataContainerIDs.Count);

        removalOperations.AddRange(
            from dataContainerID in dataContainerIDs
            select CreateRemovalOperation(parameters, dataContainerID));

        // Two or more removals are wrapped in one MultipleParallel delete group. A single removal
        // is added as is, and none adds nothing. The hierarchical and normalized lists follow the
        // same rule below.
        if (removalOperations.Count > 1)
        {
            var removalGroup =
                new FileOperationParameters {
                    Mode = FileOperationMode.MultipleParallel,
                    OperationType = FileOperationType.Delete,
                    SourceLocation =
                        new FileOperationLocation {
                            Project = parameters.Project,
                            ServiceName = parameters.ServiceName
                        },
                    Operations = removalOperations.ToArray()
                };

            operations.AddRange(new[] {
                removalGroup
            });
        }
        else
        {
            operations.AddRange(removalOperations);
        }

        var hierarchicalOperations =
            new List<FileOperationParameters>(hierarchicalGroups.Count);

        hierarchicalOperations.AddRange(
            from @group in hierarchicalGroups
            select CreateHierarchicalRemovalOperation(parameters, @group));

        if (hierarchicalOperations.Count > 1)
        {
            var hierarchicalGroup =
                new FileOperationParameters {
                    Mode = FileOperationMode.MultipleParallel,
                    OperationType =
                        FileOperationType.Delete,
                    SourceLocation =
                        new FileOperationLocation {
                            Project = parameters.Project,
                            ServiceName = parameters.ServiceName
                        },
                    Operations = hierarchicalOperations.ToArray()
                };

            operations.AddRange(new[] {
                hierarchicalGroup
            });
        }
        else
        {
            operations.AddRange(hierarchicalOperations);
        }

        cancellationToken.ThrowIfCancellationRequested();

        // Unlike the selected node itself, a parent is kept here only when it is read-only.
        if (parentNodeIDs.Count > 0)
        {
            var parentNodes =
                new List<IFileSystemNode>();

            foreach (var parentNodeID in parentNodeIDs)
            {
                var parentNodeProperties =
                    FileSystemNodeProperties.ID |
                    FileSystemNodeProperties.Path |
                    FileSystemNodeProperties.Attributes;

                var parentNode =
                    await provider.
                        GetNodeByIDAsync(parentNodeID, parentNodeProperties, cancellationToken).
                        ConfigureAwait(false);

                if ((parentNode.Attributes &
                     FileSystemNodeAttributes.Readonly) ==
                    FileSystemNodeAttributes.Readonly)
                {
                    parentNodes.Add(parentNode);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }

            // Sorting by path string descending puts a path ahead of its own ancestors.
            var orderedParents =
                from parentNode in parentNodes
                orderby parentNode.Path descending
                select parentNode;

            var normalizedParents =
                (from parentNode in orderedParents
                 select parentNode).ToList();

            // Each candidate is checked only against the last kept entry, and it is dropped when
            // that path starts with the candidate plus a separator, i.e. when the candidate is an
            // ancestor of the last kept entry. For "a/b/c", "a/b", "a", the first is kept, then
            // "a/b" ("a/b/") and "a" ("a/") are both dropped. When a candidate is kept,
            // lastKeptPath becomes its path with the trailing separator. This StartsWith call
            // passes no comparison type, unlike the pruning above.
            if (normalizedParents.Count > 0)
            {
                var lastKeptPath =
                    normalizedParents[0].Path;

                for (var k = 1; k < normalizedParents.Count; k++)
                {
                    var candidate = normalizedParents[k];

                    var candidatePath =
                        candidate.Path.TrimEnd(
                            new[] {
                                provider.DirectorySeparatorChar
                            });

                    var candidatePrefix =
                        candidatePath + provider.DirectorySeparatorChar;

                    if (lastKeptPath.StartsWith(candidatePrefix))
                    {
                        normalizedParents.RemoveAt(k--);
                    }
                    else
                    {
                        lastKeptPath = candidatePrefix;
                    }
                }

                var normalizedOperations =
                    new List<FileOperationParameters>(
                        parentNodeIDs.Count);

                normalizedOperations.AddRange(
                    from parentNode in normalizedParents
                    select CreateNormalizedRemovalOperation(parameters, parentNode));

                if (normalizedOperations.Count > 1)
                {
                    var normalizedGroup =
                        new FileOperationParameters {
                            Mode = FileOperationMode.MultipleParallel,
                            OperationType = FileOperationType.
                                NormalizedRemoval,
                            SourceLocation =
                                new FileOperationLocation {
                                    Project = parameters.Project,
                                    ServiceName = parameters.ServiceName
                                },
                            Operations = normalizedOperations.ToArray()
                        };

                    operations.AddRange(new[] {
                        normalizedGroup
                    });
                }
                else
                {
                    operations.AddRange(normalizedOperations);
                }
            }
        }

        // When nothing qualifies, OperationItems is an empty array.
        result.OperationItems = operations.ToArray();

        return result;
    }
}
