// Added: the pieces of FileSystemProviderBase that the first commit lacks (its root node).
using JalvaDor.Contracts.Files.FileSystem.Provider;

abstract partial class FileSystemProviderBase
{
	/// <summary>Gets the root node of the file system.</summary>
	protected abstract IFileSystemNode GetRootNode();

	public string GetRootNodeID() => RootNodeID;
}
