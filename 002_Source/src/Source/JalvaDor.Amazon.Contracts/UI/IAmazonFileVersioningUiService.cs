/*
 * Declares showing the versioning and restore UIs, plus images for deleted files by extension and
 * for deleted directories.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public interface IAmazonFileVersioningUiService
    {
        void ShowFileVersioningUi(AmazonFileVersioningUiConfiguration configuration);
        void ShowRestoreDeletedFilesUi(AmazonRestoreDeletedFilesUiConfiguration configuration);

        object ShowDeletedObjectsButtonImage { get; }
        object GetDeletedFileImageByExtension(string extension);
        object GetDeletedDirectoryImage();
    }
}
