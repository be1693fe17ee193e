using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Framework.Linq.Async;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;
using Gapotchenko.FX.Threading.Async;

/// <summary>
/// Defines the base class for a file system node provider.
/// </summary>
internal abstract class FileSystemNodeProviderBase : AbstractFileSystemProvider
{
    #region Public Methods

    /// <summary>
    /// Gets the file system node by its ID.
    /// </summary>
    /// <param name="fileSystemNodeID">The file system node unique identifier.</param>
    /// <param name="fileSystemNodeProperties">The desired file system node properties.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>The file system node.</returns>
    public abstract Task<IFileSystemNode?> GetNodeByIDAsync(string? fileSystemNodeID, FileSystemNodeProperties fileSystemNodeProperties, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the immediate child nodes.
    /// </summary>
    /// <param name="fileSystemNodeID">The unique identifier of parent file system node.</param>
    /// <param name="options">The child retrieval options.</param>
    /// <param name="fileSystemNodeProperties">The desired file system node properties.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>
    /// An asynchronous sequence that can be enumerated to get the child node resources.
    /// </returns>
    public abstract IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string? fileSystemNodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties fileSystemNodeProperties, CancellationToken cancellationToken = default);

    #endregion

    #region IAzureFileSystemNodeProvider

    /// <inheritdoc />
    public override IFileSystemNode? GetNodeByID(string? fileSystemNodeID, FileSystemNodeProperties fileSystemNodeProperties)
    {
        return AsyncBridge.RunSynchronously(cancellationToken => GetNodeByIDAsync(fileSystemNodeID, fileSystemNodeProperties, cancellationToken));
    }

    /// <inheritdoc />
    public override IEnumerable<IFileSystemNode> GetChildNodes(string? fileSystemNodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties fileSystemNodeProperties)
    {
        return GetChildNodesAsync(fileSystemNodeID, options, fileSystemNodeProperties).ToEnumerable();
    }

    #endregion

    /// <summary>
    /// Gets the names of the immediate child nodes.
    /// </summary>
    /// <param name="fileSystemNodeID">The unique identifier of parent file system node.</param>
    /// <param name="options">The child retrieval options.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>An asynchronous sequence of child node names.</returns>
    public virtual IAsyncEnumerable<string> GetChildNodeNamesAsync(string? fileSystemNodeID, FileSystemChildNodeRetrievalOptions options, CancellationToken cancellationToken)
    {
        return GetChildNodesAsync(fileSystemNodeID, options, FileSystemNodeProperties.Name, cancellationToken)
            .Select(node => node.Name!);
    }
}
