/*
 * Turns Azure blob listing items into file system nodes for the provider. WrapBlobItems streams a
 * flat list of blobs and mixes in directory references built from each blob name's prefixes.
 * Directories that exist only as name segments therefore still appear. A set of seen prefixes,
 * kept for the whole enumeration, stops any directory from being yielded twice. CreateBlobListing
 * maps one item to nodes: a blob becomes a file node, and a directory becomes a directory node
 * followed, in all-children mode, by a recursive walk of its listing. Both honour the node type
 * filter, where a default filter means files and directories, and the Hidden flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.WindowsAzure.Storage.Blob;

using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;

internal sealed partial class AzureBlobFileSystemProvider : AbstractFileSystemProvider, IAzureBlobFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider
{
    IEnumerable<IListBlobItem> WrapBlobItems(CloudBlobClient client, string directoryPath, IEnumerable<IListBlobItem> items, FileSystemChildNodeRetrievalOptions options)
    {
        // The client's delimiter splits name segments; trimming below uses only its first
        // character.
        string delimiter = client.DefaultDelimiter;

        // Seeding the set with the listed directory means the prefix walk stops there, so neither
        // it nor its ancestors are yielded as children.
        var processedVirtualDirectories = new HashSet<string>();
        processedVirtualDirectories.Add(directoryPath);

        bool provideFiles;
        if (options.NodeTypeFilter != default)
            provideFiles = (options.NodeTypeFilter & FileSystemNodeType.File) != 0;
        else // Default file system node type filter behavior.
            provideFiles = true;

        bool provideDirectories;
        if (options.NodeTypeFilter != default)
            provideDirectories = (options.NodeTypeFilter & FileSystemNodeType.Container) != 0;
        else // Default file system node type filter behavior.
            provideDirectories = true;

        bool includeHidden = (options.Flags & FileSystemChildNodeRetrievalFlags.Hidden) != 0;

        foreach (IListBlobItem item in items)
        {
            if (!(item is ICloudBlob blob))
                continue;

            // We've got a blob.
            bool blobIsHidden = false;

            string blobName = ToNodePathFromUri(blob.Uri.AbsoluteUri, true);

            // A name ending in the delimiter is a directory marker blob: it yields its directory
            // at most once and is then treated as hidden.
            if (blobName.EndsWith(delimiter, StringComparison.Ordinal))
            {
                // Blob name ends with a delimiter.
                // Can we process it as a virtual directory?
                if (processedVirtualDirectories.Add(blobName) & provideDirectories)
                {
                    // Yes we can.
                    yield return GetBlobDirectoryReference(StringLookup.GetString(988785710) + blobName.TrimEnd(delimiter[0]));
                }

                blobIsHidden = true;
                if (!includeHidden)
                    continue;
            }

            // A marker blob already counts as hidden, so IsFolderPath is only consulted for
            // ordinary blobs.
            if (!blobIsHidden)
                blobIsHidden = IsFolderPath(blobName);

            // Keeps the name up to and including its last delimiter; with no delimiter LastIndexOf
            // gives -1 and the result is empty.
            string virtualDirectoryName = blobName.Substring(0, blobName.LastIndexOf(delimiter) + 1);

            // The parent directory was already produced, so only the blob itself is left to
            // consider.
            if (processedVirtualDirectories.Contains(virtualDirectoryName))
            {
                if (!provideFiles || blobIsHidden && !includeHidden)
                    continue;

                yield return blob;
                continue;
            }

            // Produce a virtual directory reference for each segment in a blob name.
            var directorySegments = new List<string>();
            {
                string directoryPrefix = virtualDirectoryName;
                while (processedVirtualDirectories.Add(directoryPrefix))
                {
                    directorySegments.Add(directoryPrefix);
                    // An empty or one-character prefix has no parent segment left to strip.
                    if (directoryPrefix.Length < 2)
                        break;

                    // For prefix "a/b/c/" the search starts before the trailing delimiter, finds
                    // index 3 and gives "a/b/"; with the set seeded with "a/", "a/b/c/x" collects
                    // "a/b/c/" and "a/b/".
                    directoryPrefix = directoryPrefix.Substring(0, directoryPrefix.LastIndexOf(delimiter, directoryPrefix.Length - 2) + 1);
                }
            }
            // Walking in reverse yields parents before children, e.g. "a/b" before "a/b/c".
            for (int i = directorySegments.Count - 1; i >= 0; i--)
            {
                if (!provideDirectories)
                    continue;

                yield return GetBlobDirectoryReference(StringLookup.GetString(988785710) + directorySegments[i].TrimEnd(delimiter[0]));
            }

            if (!provideFiles || blobIsHidden && !includeHidden)
                continue;

            yield return blob;
        }
    }

    IEnumerable<IAzureBlobFileSystemNode> CreateBlobListing(CloudBlobClient client, IListBlobItem item, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties nodeProperties, AzureBlobFileSystemNodeProperties blobNodeProperties)
    {
        if (item is ICloudBlob blob)
        {
            if (options.NodeTypeFilter == default || (options.NodeTypeFilter & FileSystemNodeType.File) != 0)
            {
                string blobPath = ToNodePathFromUri(blob.Uri.AbsoluteUri, true);
                // Without the Hidden flag, blobs whose path IsFolderPath accepts are skipped.
                if ((options.Flags & FileSystemChildNodeRetrievalFlags.Hidden) == 0 && IsFolderPath(blobPath))
                    yield break;

                yield return BuildBlobNode(client, StringLookup.GetString(988785747) + blobPath, blob, nodeProperties, blobNodeProperties);
            }
        }
        else if (item is CloudBlobDirectory directory)
        {
            // Enumerate a directory itself.
            if (options.NodeTypeFilter == default || (options.NodeTypeFilter & FileSystemNodeType.Container) != 0)
            {
                yield return BuildDirectoryNode(
                    client,
                    StringLookup.GetString(988785710) + ToNodePathFromUri(directory.Uri.AbsoluteUri, true).TrimEnd(client.DefaultDelimiter[0]),
                    nodeProperties,
                    blobNodeProperties);
            }

            // In any other retrieval mode only the directory node itself is produced.
            if (options.RetrievalMode != FileSystemChildNodeRetrievalMode.AllChildren)
                yield break;

            // A non-flat ListBlobs returns only immediate blobs and subdirectories; SelectMany
            // feeds each back into this method, giving a lazy depth-first walk.
            var query = directory
                .ListBlobs(false, BlobListingDetails.None, null, null)
                .SelectMany(x => CreateBlobListing(client, x, options, nodeProperties, blobNodeProperties));

            foreach (var node in query)
            {
                // Recursively call itself.
                yield return node;
            }
        }
    }
}
