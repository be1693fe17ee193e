/*
 * Turns listed Google storage items into file system nodes for the provider, through two lazy
 * nested enumerators. GoogleNodeEnumerator takes one cloud item: an object becomes one file node,
 * and a directory becomes its own node plus, under full retrieval, nodes for its listed children
 * built by a TraversalContext. CloudItemEnumerator walks a flat listing and, before each object
 * whose parent path is new, yields a reference for each unseen ancestor directory, outermost
 * first. Both follow the filter's node type and directory-marker flag, and no listing work happens
 * until iteration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Auth.Protocol.OAuth;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.FileSystem;

internal sealed partial class GoogleFileSystemProvider : QueuedFileSystemProvider, IGoogleFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider, IAuthenticationProvider
{
    /// <summary>
    /// Produces the file system nodes for a single cloud item.
    /// </summary>
    private sealed class GoogleNodeEnumerator : IEnumerable<IGoogleFileSystemNode>
    {
        private readonly GoogleFileSystemProvider _Provider;
        private readonly GoogleStorageClient _Client;
        private readonly IFileSystemNodeEnumerationFilter _Filter;
        private readonly ICloudItem _Item;
        private readonly ObjectRequestOptions _RequestOptions;
        private readonly OperationContext _Context;

        public GoogleNodeEnumerator(GoogleFileSystemProvider provider, GoogleStorageClient client, IFileSystemNodeEnumerationFilter filter, ICloudItem item, ObjectRequestOptions requestOptions, OperationContext context)
        {
            _Provider = provider;
            _Client = client;
            _Filter = filter;
            _Item = item;
            _RequestOptions = requestOptions;
            _Context = context;
        }

        public IEnumerator<IGoogleFileSystemNode> GetEnumerator()
        {
            // The captured state is copied into one traversal context so that the child filtering
            // and node creation below share the same client, filter, options and operation
            // context.
            var traversal = new TraversalContext();
            traversal.Provider = _Provider;
            traversal.Client = _Client;
            traversal.Filter = _Filter;
            traversal.RequestOptions = _RequestOptions;
            traversal.Context = _Context;

            var cloudObject = _Item as CloudObject;

            if (cloudObject != null)
            {
                // An Undefined node type filter admits every type; otherwise the File bit must be
                // set.
                if (traversal.Filter.NodeTypeFilter == FileSystemNodeType.Undefined || (traversal.Filter.NodeTypeFilter & FileSystemNodeType.File) != 0)
                {
                    string path = _Provider.GetRelativePath(cloudObject.Uri.AbsoluteUri, true);

                    // Marker paths are dropped unless IncludeDirectoryMarkers is set, and yield
                    // break then ends the enumeration, because an object produces at most one
                    // node.
                    if ((traversal.Filter.Flags & FileSystemNodeEnumerationFlags.IncludeDirectoryMarkers) == 0 && path.EndsWith(_Provider.GetDirectoryMarkerSuffix(), StringComparison.Ordinal))
                        yield break;

                    yield return _Provider.CreateFileNode(traversal.Client, string.Concat(ResourceStrings.Get(-421969036), path), cloudObject, traversal.RequestOptions, traversal.Context);
                }

                // An object never reaches the directory branch, even when the filter excluded its
                // file node.
                yield break;
            }

            traversal.Directory = _Item as CloudDirectory;

            // Items that are neither an object nor a directory yield nothing.
            if (traversal.Directory == null)
                yield break;

            if (traversal.Filter.NodeTypeFilter == FileSystemNodeType.Undefined || (traversal.Filter.NodeTypeFilter & FileSystemNodeType.Directory) != 0)
            {
                string path = _Provider.GetRelativePath(traversal.Directory.Uri.AbsoluteUri, true);

                // Only the first character of DefaultDelimiter is trimmed from the end, so the
                // directory node path has no trailing separator.
                yield return _Provider.CreateDirectoryNode(traversal.Client, string.Concat(ResourceStrings.Get(-421969025), path.TrimEnd(traversal.Client.DefaultDelimiter[0])), traversal.RequestOptions, traversal.Context);
            }

            // Modes other than Full return only the directory's own node, without listing its
            // children.
            if (traversal.Filter.RetrievalMode != FileSystemChildNodeRetrievalMode.Full)
                yield break;

            // Each listed child must pass IsIncluded, and each one may expand into several nodes
            // through CreateNodes.
            foreach (IGoogleFileSystemNode node in traversal.Directory.ListObjects(false, ObjectListingDetails.None, null, null)
                .Where(traversal.IsIncluded)
                .SelectMany(traversal.CreateNodes))
                yield return node;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Yields the listed cloud items together with the directories implied by their paths.
    /// </summary>
    private sealed class CloudItemEnumerator : IEnumerable<ICloudItem>
    {
        private readonly GoogleFileSystemProvider _Provider;
        private readonly GoogleStorageClient _Client;
        private readonly string _RootPath;
        private readonly IFileSystemNodeEnumerationFilter _Filter;
        private readonly IEnumerable<ICloudItem> _Items;

        public CloudItemEnumerator(GoogleFileSystemProvider provider, GoogleStorageClient client, string rootPath, IFileSystemNodeEnumerationFilter filter, IEnumerable<ICloudItem> items)
        {
            _Provider = provider;
            _Client = client;
            _RootPath = rootPath;
            _Filter = filter;
            _Items = items;
        }

        public IEnumerator<ICloudItem> GetEnumerator()
        {
            string delimiter = _Client.DefaultDelimiter;
            var knownDirectories = new HashSet<string>();
            // Seeding the set with the root path stops every ancestor walk there, so the root
            // itself is never yielded as a directory.
            knownDirectories.Add(_RootPath);

            bool includeFiles = _Filter.NodeTypeFilter == FileSystemNodeType.Undefined || (_Filter.NodeTypeFilter & FileSystemNodeType.File) != 0;
            bool includeDirectories = _Filter.NodeTypeFilter == FileSystemNodeType.Undefined || (_Filter.NodeTypeFilter & FileSystemNodeType.Directory) != 0;
            bool includeMarkers = (_Filter.Flags & FileSystemNodeEnumerationFlags.IncludeDirectoryMarkers) != 0;

            foreach (ICloudItem item in _Items)
            {
                var cloudObject = item as CloudObject;

                // Listed directory items are skipped; directories are rebuilt from object paths
                // instead, so each one appears once.
                if (cloudObject == null)
                    continue;

                bool isMarker = false;
                string path = _Provider.GetRelativePath(cloudObject.Uri.AbsoluteUri, true);

                // A path ending in the delimiter is a marker object that stands for a directory,
                // so its own path serves as its parent.
                if (path.EndsWith(delimiter))
                {
                    isMarker = true;
                }

                // With delimiter "/", "a/b/c.txt" gives the parent "a/b/", and the marker "a/b/"
                // gives "a/b/". A name with no delimiter gives an empty parent, because
                // LastIndexOf returns -1.
                string parent = isMarker ? path : path.Substring(0, path.LastIndexOf(delimiter) + 1);

                if (knownDirectories.Contains(parent))
                {
                    if (!includeFiles || isMarker && !includeMarkers)
                        continue;

                    yield return cloudObject;
                    continue;
                }

                var missingDirectories = new List<string>();
                string current = parent;

                // HashSet.Add returns false at the first known ancestor, which ends the walk. With
                // "a/" known, "a/b/c/" records "a/b/c/" and then "a/b/", and stops at "a/".
                while (knownDirectories.Add(current))
                {
                    missingDirectories.Add(current);

                    // Stopping here keeps the start index of the next LastIndexOf from going
                    // negative.
                    if (current.Length < 2)
                        break;

                    // Searching from Length - 2 skips the trailing delimiter, so "a/b/" becomes
                    // "a/", and "a/" becomes "" when no earlier delimiter exists.
                    current = current.Substring(0, current.LastIndexOf(delimiter, current.Length - 2) + 1);
                }

                // Walking backward yields parents before their children. Ancestors stay marked as
                // known even when directories are filtered out, so they are never reconsidered.
                for (int i = missingDirectories.Count - 1; i >= 0; i--)
                {
                    if (includeDirectories)
                        yield return _Provider.GetDirectoryReference(string.Concat(ResourceStrings.Get(-421969025), missingDirectories[i].TrimEnd(delimiter[0])));
                }

                // Files and markers follow the same filter rule as in the known-parent branch.
                if (!includeFiles || isMarker && !includeMarkers)
                    continue;

                yield return cloudObject;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
