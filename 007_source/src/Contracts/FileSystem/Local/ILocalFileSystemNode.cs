/*
 * A file system node that also carries information about its local drive.
 */
using JalvaDor.Contracts.FileSystem.Provider;

namespace JalvaDor.Contracts.FileSystem.Local
{
    public interface ILocalFileSystemNode : IFileSystemNode
    {
        ILocalDriveInfo DriveInfo { get; }
    }
}
