/*
 * Selects a small or large directory icon in its open or closed state.
 */
namespace JalvaDor.Contracts.FileSystem.Local.Images
{
	public enum DirectoryImageType
	{
		SmallIconOpen = 0,
        SmallIconClosed = 1,
        LargeIconOpen = 2,
        LargeIconClosed = 3
	}
}
