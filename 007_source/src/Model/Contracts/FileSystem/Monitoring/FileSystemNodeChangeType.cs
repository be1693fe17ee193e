/*
 * Kinds of node change reported in FileSystemNodeChangedEventArgs.ChangeType.
 */
namespace JalvaDor.Contracts.FileSystem.Monitoring
{
	public enum FileSystemNodeChangeType
	{
		Added = 0,
		Removed = 1,
		Renamed = 2,
		Changed = 3,
		ContainerContentsChanged = 4
	}
}
