/*
 * Contract for images, typed as object, for local drives, files, file extensions and directories.
 * The first three methods take a LocalFileImageType, while the directory method takes a
 * DirectoryImageType that picks the open or closed small icon.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface ILocalFileImagesService
    {
        object GetDriveImage(LocalFileImageType imageType, string driveName);
        object ExtractImageFromFile(LocalFileImageType imageType, string filePath);
        object GetImageAssociatedWithFileExtension(LocalFileImageType imageType, string fileExtension);

        object GetDirectoryImage(DirectoryImageType imageType, string directoryPath);
    }
}
