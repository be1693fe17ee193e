/*
 * Picks a local file icon by size: small or large.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Local.Images
{
    public enum LocalFileImageType
    {
		SmallIcon,
		LargeIcon
	}
}
