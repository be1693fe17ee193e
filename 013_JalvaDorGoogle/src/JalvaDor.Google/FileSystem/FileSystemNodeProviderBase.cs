/*
 * Adapts two abstract async lookups, one node by ID and a stream of child nodes, to the
 * synchronous factory members and to an async child-ID listing, so subclasses implement only the
 * async pair.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Framework.Linq.Async;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;
using Gapotchenko.FX.Threading.Async;

abstract class FileSystemNodeProviderBase : FileSystemNodeFactory
{
    public abstract Task<IFileSystemNode> GetNodeByIdAsync(string id, FileSystemNodeProperties requestedProperties, CancellationToken cancellationToken);

    public abstract IAsyncEnumerable<IFileSystemNode> GetChildNodeStream(string parentID, FileSystemChildNodeRetrievalOptions retrievalOptions, FileSystemNodeProperties requestedProperties, CancellationToken cancellationToken);

    #region IFileSystemNodeFactory

    public override IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requestedProperties)
    {
        // Blocks the caller until the async lookup completes; the cancellation token comes from
        // AsyncBridge, not from the caller.
        return AsyncBridge.RunSynchronously(ct => GetNodeByIdAsync(id, requestedProperties, ct));
    }

    public override IEnumerable<IFileSystemNode> GetChildNodes(string parentID, FileSystemChildNodeRetrievalOptions retrievalOptions, FileSystemNodeProperties requestedProperties)
    {
        // Passing default means this synchronous enumeration cannot be cancelled.
        return GetChildNodeStream(parentID, retrievalOptions, requestedProperties, default).ToEnumerable();
    }

    #endregion

    #region IFileSystemNodeResolver

    public virtual IAsyncEnumerable<string> GetChildNodeIds(string parentID, FileSystemChildNodeRetrievalOptions retrievalOptions, CancellationToken cancellationToken)
    {
        // Asks for a fixed property set and keeps only each node's Metadata.ID, in stream order.
        return GetChildNodeStream(parentID, retrievalOptions, (FileSystemNodeProperties)32, cancellationToken).Select(x => x.Metadata.ID);
    }

    #endregion
}
