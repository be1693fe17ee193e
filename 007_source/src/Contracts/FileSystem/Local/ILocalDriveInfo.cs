/*
 * Drive kind and readiness reported for a local file system node.
 */
namespace JalvaDor.Contracts.FileSystem.Local
{
    public interface ILocalDriveInfo
    {
        LocalDriveType DriveType { get; set; }
        bool IsReady { get; set; }
    }
}
