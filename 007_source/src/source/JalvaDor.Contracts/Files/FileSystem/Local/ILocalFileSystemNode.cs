using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    /// <summary>
    /// Represents a local file system node.
    /// </summary>
    public interface ILocalFileSystemNode : IFileSystemNode
	{
		/// <summary>
		/// Gets drive information.
		/// </summary>
		ILocalDriveInfo DriveInfo { get; }
    }
}
