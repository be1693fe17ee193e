/*
 * Adapts asynchronous node retrieval to the synchronous FileSystemProviderBase API. Subclasses
 * implement only GetNodeAsync and GetChildNodesAsync. GetNodeByID packs its arguments into a
 * NodeRequest and blocks on it through AsyncBridge.RunSynchronously, which supplies the
 * cancellation token. GetChildNodes turns the async sequence into a blocking enumerable.
 * GetChildNodeIdsAsync requests only the ID property and projects each node to its ID.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Threading.Async;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal abstract partial class FileSystemProviderBase2 : FileSystemProviderBase
{
    public abstract Task<IFileSystemNode> GetNodeAsync(string nodeId, FileSystemNodeProperties properties, CancellationToken cancellationToken);

    public abstract IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string nodeId, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, CancellationToken cancellationToken);

    protected FileSystemProviderBase2()
    {
    }

    public override IFileSystemNode GetNodeByID(string nodeId, FileSystemNodeProperties properties)
    {
        // The request object captures the arguments so that a token-taking method group can be
        // handed to AsyncBridge, which blocks until the task completes.
        var request = new NodeRequest { owner = this, nodeId = nodeId, properties = properties };
        return AsyncBridge.RunSynchronously(new Func<CancellationToken, Task<IFileSystemNode>>(request.RunAsync));
    }

    public override IEnumerable<IFileSystemNode> GetChildNodes(string nodeId, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties)
    {
        // The default token means synchronous child enumeration cannot be cancelled.
        return JalvaDor.Framework.Linq.Async.AsyncEnumerableExtensions.ToEnumerable(
            GetChildNodesAsync(nodeId, options, properties, default(CancellationToken)));
    }

    public virtual IAsyncEnumerable<string> GetChildNodeIdsAsync(string nodeId, FileSystemChildNodeRetrievalOptions options, CancellationToken cancellationToken)
    {
        // Only the ID property is requested. The selector delegate is created on the first call
        // and reused afterwards through the static field.
        return Gapotchenko.FX.Linq.Async.AsyncEnumerableExtensions.Select(
            GetChildNodesAsync(nodeId, options, FileSystemNodeProperties.ID, cancellationToken),
            IdSelectorCache.idSelector ?? (IdSelectorCache.idSelector = new Func<IFileSystemNode, string>(IdSelectorCache.Instance.SelectId)));
    }

    [Serializable]
    private sealed partial class IdSelectorCache
    {
        /// <summary>
        /// Null until the first GetChildNodeIdsAsync call stores the delegate.
        /// </summary>
        public static Func<IFileSystemNode, string> idSelector;
        public static readonly IdSelectorCache Instance = new IdSelectorCache();
    }

    private sealed partial class NodeRequest
    {
        public FileSystemProviderBase2 owner;
        public string nodeId;
        public FileSystemNodeProperties properties;
    }
}
