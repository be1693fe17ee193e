/*
 * Settable drive type and readiness flag, exposed as DriveInfo by local nodes.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface ILocalDriveInfo
    {
        LocalDriveType DriveType { get; set; }
        bool IsReady { get; set; }
    }
}
