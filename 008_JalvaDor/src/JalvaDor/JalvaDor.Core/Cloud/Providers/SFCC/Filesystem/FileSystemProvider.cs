/*
 * Base for file system providers whose subclasses supply only the asynchronous lookups, with the
 * synchronous members blocking on them. GetNodeByID runs GetNodeAsync through AsyncBridge, and
 * GetChildNodes enumerates GetChildNodesAsync synchronously. Child names are derived by requesting
 * nodes with just the ID property and projecting each node's ID.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;
using Gapotchenko.FX.Threading.Async;

#pragma warning disable CS1591
internal
abstract class FileSystemProvider
: ProviderBase
{
    #region Construction

    protected FileSystemProvider()
    {
    }

    #endregion

    #region Synchronous access

    public override IFileSystemNode GetNodeByID(string path, FileSystemNodeProperties props)
    {
        // Blocks the caller until the asynchronous lookup completes.
        return AsyncBridge.RunSynchronously(ct => GetNodeAsync(path, props, ct));
    }

    public override IEnumerable<IFileSystemNode> GetChildNodes(string path, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties props)
    {
        // Passes a default token, so this synchronous enumeration cannot be cancelled.
        return JalvaDor.Framework.Linq.Async.AsyncEnumerableExtensions.ToEnumerable(this.GetChildNodesAsync(path, options, props, default));
    }

    #endregion

    #region Asynchronous access

    public abstract Task<IFileSystemNode> GetNodeAsync(string path, FileSystemNodeProperties props, CancellationToken ct = default);

    public abstract IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string path, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties props, CancellationToken ct);

    public virtual IAsyncEnumerable<string> GetChildNodeNamesAsync(string path, FileSystemChildNodeRetrievalOptions options, CancellationToken ct)
    {
        // Requests only FileSystemNodeProperties.ID, since only each node's ID goes into the
        // result.
        return GetChildNodesAsync(path, options, FileSystemNodeProperties.ID, ct).Select(i => i.ID);
    }

    #endregion
}
#pragma warning restore CS1591
