using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    /// <summary>
    /// Represents a local file system provider.
    /// </summary>
    public interface ILocalFileSystemProvider : IFileSystemProvider
    {
		ILocalFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties, LocalFileSystemNodeProperties requiredLocalProperties);
	}
}
