/*
 * File system node that also exposes local drive information.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface ILocalFileSystemNode : IFileSystemNode
    {
        ILocalDriveInfo DriveInfo { get; }
    }
}
