// Added: the closure pieces of FileSystemProviderBase2 that the first commit lacks.
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.Provider;

internal abstract partial class FileSystemProviderBase2
{
    private sealed partial class IdSelectorCache
    {
        public string SelectId(IFileSystemNode node) => node.ID;
    }

    private sealed partial class NodeRequest
    {
        public Task<IFileSystemNode> RunAsync(CancellationToken cancellationToken) => owner.GetNodeAsync(nodeId, properties, cancellationToken);
    }
}
