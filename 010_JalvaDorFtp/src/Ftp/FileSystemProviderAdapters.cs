/*
 * Lets a file-system provider implement just two async operations, node lookup by ID and
 * child-node streaming, and derives the synchronous base-class members from them by blocking until
 * the async work finishes. Child node IDs are produced by streaming child nodes and projecting
 * each node's ID.
 */
#region Imports

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;
using Gapotchenko.FX.Threading.Async;
using JalvaDor.Framework.Linq.Async;

#endregion

abstract class AsyncFileSystemProviderBase : FileSystemProviderBase
{
    public abstract Task<IFileSystemNode> GetNodeByIDAsync(string nodeID, FileSystemNodeProperties properties, CancellationToken cancellationToken);

    public abstract IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, CancellationToken cancellationToken);

    #region GetNodeByID

    public override IFileSystemNode GetNodeByID(string nodeID, FileSystemNodeProperties properties)
    {
        // Blocks the caller until the async lookup completes, handing it the cancellation token
        // that AsyncBridge supplies.
        return
            AsyncBridge.RunSynchronously(cancellationToken =>
                GetNodeByIDAsync(nodeID, properties, cancellationToken));
    }

    #endregion

    #region GetChildNodes

    public override IEnumerable<IFileSystemNode> GetChildNodes(
        string nodeID,
        FileSystemChildNodeRetrievalOptions options,
        FileSystemNodeProperties properties)
    {
        // The synchronous signature has no token, so the stream cannot be cancelled; ToEnumerable
        // turns it into a blocking sequence.
        return GetChildNodesAsync(nodeID, options, properties, default(CancellationToken)).ToEnumerable();
    }

    #endregion

    #region GetChildNodeIDs

    public virtual IAsyncEnumerable<string> GetChildNodeIDsAsync(string nodeID, FileSystemChildNodeRetrievalOptions options, CancellationToken cancellationToken)
    {
        // Requests only the Path property because just NodeID is read from each node; overriders
        // can replace this with a cheaper ID listing.
        return
            GetChildNodesAsync(nodeID, options,
                FileSystemNodeProperties.Path, cancellationToken)
                .Select(item => item.NodeID);
    }

    #endregion
}
