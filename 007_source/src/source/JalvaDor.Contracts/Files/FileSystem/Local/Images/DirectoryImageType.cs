/*
 * Picks a directory icon by size and by open or closed state.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Local.Images
{
    public enum DirectoryImageType
    {
        SmallIconOpen,
		SmallIconClosed,
		LargeIconOpen,
		LargeIconClosed
	}
}
