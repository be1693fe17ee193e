/*
 * Chooses small or large icon size for file and drive images.
 */
namespace JalvaDor.Contracts.FileSystem.Local.Images
{
	public enum LocalFileImageType
    {
        SmallIcon = 0,
        LargeIcon = 1
	}
}
