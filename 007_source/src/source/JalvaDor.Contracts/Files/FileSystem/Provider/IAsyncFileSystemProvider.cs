/*
 * Gives asynchronous node access: it fetches one node by ID with the requested properties, or
 * streams a parent's children as an async sequence. Both take an optional cancellation token whose
 * default is CancellationToken.None.
 */
using System.Threading;
using System.Threading.Tasks;
using Gapotchenko.FX.Collections.Async;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public interface IAsyncFileSystemProvider
    {
        Task<IFileSystemNode> GetNodeByIDAsync(string id, FileSystemNodeProperties requiredProperties, CancellationToken cancellationToken = default);
        IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties, CancellationToken cancellationToken = default);
    }
}
