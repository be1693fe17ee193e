// Missing from the first commit: the listing of the Azure file shares provider (ListChildNodes, which
// GetChildNodesInternal calls): the shares under the root, the files and directories under a share or directory
// (all levels for AllChildren), page by page, each node built by the provider's own Build*Node methods.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gapotchenko.FX.Collections.Async;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Microsoft.WindowsAzure.Storage.File;

partial class AzureShareFileSystemProvider
{
    IAsyncEnumerable<IAzureShareFileSystemNode> ListChildNodes(CloudFileClient client, string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        return new ListingSequence<IAzureShareFileSystemNode>(async ct =>
        {
            var result = new List<IAzureShareFileSystemNode>();
            bool files = options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.File) != 0;
            bool containers = options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.Container) != 0;

            if (IsRootNodeID(nodeID))
            {
                FileContinuationToken token = null;
                do
                {
                    var page = await client.ListSharesSegmentedAsync(null, ShareListingDetails.None, null, token, null, null, ct).ConfigureAwait(false);
                    token = page.ContinuationToken;
                    foreach (var share in page.Results)
                    {
                        string shareID = StringLookup.GetString(988784549) + ToNodePathFromUri(share.Uri.AbsoluteUri, true).TrimEnd(PathSeparator[0]);
                        if (containers)
                            result.Add(await BuildShareNode(client, shareID, properties, xproperties, ct).ConfigureAwait(false));
                        if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren)
                            await ListDirectoryAsync(client, share.GetRootDirectoryReference(), options, properties, xproperties, files, containers, result, ct).ConfigureAwait(false);
                    }
                }
                while (token != null);
            }
            else
            {
                var directory = IsShareID(nodeID) ? GetShareReference(nodeID).GetRootDirectoryReference() : GetDirectoryReference(nodeID);
                await ListDirectoryAsync(client, directory, options, properties, xproperties, files, containers, result, ct).ConfigureAwait(false);
            }
            return result;
        }, cancellationToken);
    }

    async Task ListDirectoryAsync(CloudFileClient client, CloudFileDirectory directory, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, bool files, bool containers, List<IAzureShareFileSystemNode> result, CancellationToken ct)
    {
        FileContinuationToken token = null;
        do
        {
            var page = await directory.ListFilesAndDirectoriesSegmentedAsync(null, token, null, null, ct).ConfigureAwait(false);
            token = page.ContinuationToken;
            foreach (var item in page.Results)
            {
                if (item is CloudFile file)
                {
                    if (files)
                        result.Add(await BuildFileNodeAsync(client, StringLookup.GetString(988784552) + ToNodePathFromUri(file.Uri.AbsoluteUri, true), file, properties, xproperties, ct).ConfigureAwait(false));
                }
                else if (item is CloudFileDirectory child)
                {
                    if (containers)
                        result.Add(await BuildDirectoryNode(client, StringLookup.GetString(988785710) + ToNodePathFromUri(child.Uri.AbsoluteUri, true).TrimEnd(PathSeparator[0]), properties, xproperties, ct).ConfigureAwait(false));
                    if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren)
                        await ListDirectoryAsync(client, child, options, properties, xproperties, files, containers, result, ct).ConfigureAwait(false);
                }
            }
        }
        while (token != null);
    }

    /// <summary>An asynchronous sequence over a listing that is read when the enumeration starts.</summary>
    sealed class ListingSequence<T> : IAsyncEnumerable<T>
    {
        readonly Func<CancellationToken, Task<List<T>>> list;
        readonly CancellationToken cancellationToken;

        public ListingSequence(Func<CancellationToken, Task<List<T>>> list, CancellationToken cancellationToken)
        {
            this.list = list;
            this.cancellationToken = cancellationToken;
        }

        public IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default) =>
            new Enumerator(this, cancellationToken.CanBeCanceled ? cancellationToken : this.cancellationToken);

        sealed class Enumerator : IAsyncEnumerator<T>
        {
            readonly ListingSequence<T> owner;
            readonly CancellationToken cancellationToken;
            List<T> items;
            int index = -1;

            public Enumerator(ListingSequence<T> owner, CancellationToken cancellationToken)
            {
                this.owner = owner;
                this.cancellationToken = cancellationToken;
            }

            public T Current => items[index];

            public async Task<bool> MoveNextAsync()
            {
                if (items == null)
                    items = await owner.list(cancellationToken).ConfigureAwait(false);
                return ++index < items.Count;
            }

            public void Dispose() { }
        }
    }
}
