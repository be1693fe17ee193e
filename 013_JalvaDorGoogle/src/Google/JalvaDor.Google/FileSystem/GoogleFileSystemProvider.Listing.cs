/*
 * Turns flat storage listings into file-system nodes for this provider. The first
 * EnumerateNodeChildren overload walks a sequence of listed objects and builds each missing
 * ancestor directory from the object's URI. It yields those directories outermost first, then the
 * object itself, and a set of already-seen directory paths keeps any directory from being yielded
 * twice. The second overload maps one listed item to a node. For a directory in recursive
 * retrieval mode, it lists the directory's objects, keeps those accepted by
 * EnumerateNodeChildrenFilter and calls itself on each. Both overloads treat an Unknown node-type
 * filter as asking for files and directories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

using JalvaDor.Contracts.FileSystem.ContextInfo;
using JalvaDor.Contracts.FileSystem.Provider;

using JalvaDor.Google.Client;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Client.Storage.Auth.Protocol.OAuth;
using JalvaDor.Google.Client.Storage.Exceptions;

using JalvaDor.Google.Contracts.FileSystem;

internal sealed partial class GoogleFileSystemProvider : FileSystemProviderBase, IGoogleFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider, IAuthenticationProvider
{
    /// <summary>
    /// Enumerates the cloud items below the root path, generating the virtual directories of the listed objects.
    /// </summary>
    private IEnumerable<ICloudItem> EnumerateNodeChildren(GoogleStorageClient client, string rootPath, FileSystemChildNodeInfo filterInfo,
        IEnumerable<ICloudItem> items)
    {
        string delimiter = client.DefaultDelimiter;

        // Stores the processed directories so they won't be returned twice.
        var processedDirectories = new HashSet<string>();
        // Seeding the root path stops the ancestor walk at the root, so the root itself is never
        // yielded as a child.
        processedDirectories.Add(rootPath);

        bool listFiles = filterInfo.NodeTypeFilter == FileSystemNodeType.Unknown ? true : (filterInfo.NodeTypeFilter & FileSystemNodeType.File) != 0;
        bool listDirectories = filterInfo.NodeTypeFilter == FileSystemNodeType.Unknown ? true : (filterInfo.NodeTypeFilter & FileSystemNodeType.Directory) != 0;
        // A search is shallow unless the Recursive flag is set.
        bool shallowSearch = (filterInfo.Flags & FileSystemChildNodeQueryFlags.Recursive) == 0;

        foreach (ICloudItem item in items)
        {
            CloudObject cloudObject = item as CloudObject;
            // Only objects are handled here; every other item kind is skipped.
            if (cloudObject == null)
            {
                // NOTE: cloud directories are not generated directly because it's very easy to get duplicates out of them.

                continue;
            }

            bool itemReturned = false;

            // The redirection mapping is applied before the delimiter checks, so all later path
            // work uses the mapped URI.
            string absoluteUri = this.TryMapKnownRedirectionDirectory(cloudObject.Uri.AbsoluteUri, true);
            if (absoluteUri.EndsWith(delimiter))
            {
                // NOTE: an object whose name ends with the delimiter marks a virtual directory,
                // which is returned as a directory only the first time it is seen.
                itemReturned = true;
            }

            // A marker keeps its own URI as its parent. Otherwise the name after the last
            // delimiter is cut off: "r/a/b/f.txt" with delimiter "/" gives "r/a/b/".
            string unknownParent = itemReturned ? absoluteUri : absoluteUri.Substring(0, absoluteUri.LastIndexOf(delimiter) + 1);
            if (processedDirectories.Contains(unknownParent))
            {
                // Known parent: the object is skipped when files are not listed, or when it is a
                // marker and the search is shallow.
                if (!listFiles || (itemReturned && shallowSearch))
                {
                    continue;
                }

                yield return cloudObject;
                continue;
            }

            List<string> retrievedPaths = new List<string>();

            string path = unknownParent;
            // Add returns false at the first path already processed, which ends the walk. For
            // example, with root "r/" and parent "r/a/b/", this collects "r/a/b/" and "r/a/", then
            // stops at "r/".
            while (processedDirectories.Add(path))
            {
                retrievedPaths.Add(path);

                // Stops on paths too short to contain a delimiter before the trailing one.
                if (path.Length < 2)
                {
                    break;
                }

                // Searching from Length - 2 skips the trailing delimiter, so this keeps the prefix
                // up to and including the previous delimiter.
                path = path.Substring(0, path.LastIndexOf(delimiter, path.Length - 2) + 1);
            }

            // Paths were collected from the innermost upward, so reading them backwards yields
            // parents before children.
            for (int i = retrievedPaths.Count - 1; i >= 0; i--)
            {
                if (listDirectories)
                {
                    // Directory references carry no trailing delimiter, and only the delimiter's
                    // first character is trimmed.
                    yield return this.GetDirectoryReference(GoogleAffinityBinding.Empty.Provider + retrievedPaths[i].TrimEnd(delimiter[0]));
                }
            }

            if (!listFiles || (itemReturned && shallowSearch))
            {
                continue;
            }

            yield return cloudObject;
        }
    }

    /// <summary>
    /// Enumerates the node of the cloud item and, when requested, the nodes of its children.
    /// </summary>
    private IEnumerable<IGoogleFileSystemNode> EnumerateNodeChildren(GoogleStorageClient client, ICloudItem cloudItem, FileSystemChildNodeInfo filterInfo,
        ObjectListingDetails listingDetails, OperationContext operationContext)
    {
        CloudObject cloudObject = cloudItem as CloudObject;
        if (cloudObject != null)
        {
            if (filterInfo.NodeTypeFilter == FileSystemNodeType.Unknown ||
                (filterInfo.NodeTypeFilter & FileSystemNodeType.File) != 0)
            {
                string uriString = this.TryMapKnownRedirectionDirectory(cloudObject.Uri.AbsoluteUri, true);
                // In non-recursive queries, an object whose URI ends with the delimiter produces
                // no node.
                if ((filterInfo.Flags & FileSystemChildNodeQueryFlags.Recursive) == 0 && uriString.EndsWith(this.DefaultDelimiter, StringComparison.Ordinal))
                {
                    yield break;
                }

                yield return this.GetNodeInternal(client, GoogleAffinityHelpers.ProviderPrefix + uriString, cloudObject, listingDetails, operationContext);
            }

            // Objects have no children, so enumeration ends here whether or not a node was
            // yielded.
            yield break;
        }

        CloudDirectory directory = cloudItem as CloudDirectory;
        if (directory == null)
        {
            yield break;
        }

        if (filterInfo.NodeTypeFilter == FileSystemNodeType.Unknown ||
            (filterInfo.NodeTypeFilter & FileSystemNodeType.Directory) != 0)
        {
            yield return this.GetNodeInternal(client, GoogleAffinityHelpers.ProviderPrefix + this.TryMapKnownRedirectionDirectory(directory.Uri.AbsoluteUri, true).TrimEnd(client.DefaultDelimiter[0]),
                listingDetails, operationContext);
        }

        // Child nodes are listed only in Recursive retrieval mode. Each child passes through this
        // method again, so the depth follows the directory nesting.
        if (filterInfo.RetrievalMode == FileSystemChildNodeRetrievalMode.Recursive)
        {
            var childNodes = directory.ListObjects(false, ObjectListingDetails.None, null, null)
                .Where(item => EnumerateNodeChildrenFilter(item))
                .SelectMany(item => this.EnumerateNodeChildren(client, item, filterInfo, listingDetails, operationContext));

            foreach (var childNode in childNodes)
            {
                yield return childNode;
            }
        }
    }

    private bool EnumerateNodeChildrenFilter(ICloudItem item)
    {
        // Keeps objects whose names do not end with the delimiter, and directories for which
        // IsCloudDirectoryActuallyFile returns a non-null value.
        return (item as CloudObject != null && item.Name.EndsWith(this.DefaultDelimiter) == false) ||
            (item as CloudDirectory != null && ExternalDataExtensions.IsCloudDirectoryActuallyFile(((CloudDirectory)item), false) != null);
    }
}
