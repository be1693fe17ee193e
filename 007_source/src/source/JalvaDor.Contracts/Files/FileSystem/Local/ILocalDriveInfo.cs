/*
 * Holds the drive kind and readiness of a local drive, both settable.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    public interface ILocalDriveInfo
    {
		LocalDriveType DriveType { get; set; }
		bool IsReady { get; set; }
	}
}
