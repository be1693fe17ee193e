/*
 * Local provider contract whose child and single-node lookups take an extra
 * LocalFileSystemNodeProperties mask next to the general FileSystemNodeProperties. A caller can
 * therefore ask for drive information as well, and both lookups return local nodes that expose
 * DriveInfo.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface ILocalFileSystemProvider : IFileSystemProvider
    {
        ILocalFileSystemNode[] GetChildNodes(string parentId, FileSystemChildNodeRetreivalOptions options, FileSystemNodeProperties requiredProperties, LocalFileSystemNodeProperties requiredLocalProperties);
        ILocalFileSystemNode GetNodeById(string id, FileSystemNodeProperties requiredProperties, LocalFileSystemNodeProperties requiredLocalProperties);
    }
}
