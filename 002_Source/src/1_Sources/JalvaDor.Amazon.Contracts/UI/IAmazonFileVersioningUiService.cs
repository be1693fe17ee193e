/*
 * Opens the file versioning and restore deleted files views from their configuration objects. It
 * also supplies images for deleted files and directories, with smallImage choosing the size.
 */
namespace JalvaDor.Amazon.Contracts.UI
{
    public interface IAmazonFileVersioningUiService
    {
        void ShowFileVersioningUi(AmazonFileVersioningUiConfiguration configuration);
        void ShowRestoreDeletedFilesUi(AmazonRestoreDeletedFilesUiConfiguration configuration);

        object ShowDeletedObjectsButtonImage { get; }

        object GetDeletedFileImageByExtension(string extension, bool smallImage);
        object GetDeletedDirectoryImage(bool smallImage);
    }
}
