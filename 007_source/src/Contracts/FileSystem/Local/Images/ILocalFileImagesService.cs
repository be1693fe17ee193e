/*
 * Supplies icon images for drives, files, file extensions and directories at small or large size.
 * Results are plain objects whose concrete image type is left to the implementation.
 */
namespace JalvaDor.Contracts.FileSystem.Local.Images
{
	public interface ILocalFileImagesService
    {
        object GetDriveImage(LocalFileImageType imageType, string driveName);
        object ExtractImageFromFile(LocalFileImageType imageType, string filePath);
        object GetImageAssociatedWithFileExtension(LocalFileImageType imageType, string fileExtension);
        object GetDirectoryImage(DirectoryImageType imageType, string directoryPath);
    }
}
