namespace JalvaDor.Amazon.Contracts.Versioning.UI
{
    /// <summary>
    /// Represents UI service for amazon file versioning UI enhancements.
    /// </summary>
    public interface IAmazonFileVersioningUIService
    {
        /// <summary>
        /// Shows file versioning UI.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        void ShowFileVersioningUI(AmazonFileVersioningUIConfiguration configuration);

        /// <summary>
        /// Shows restore deleted files UI.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        void ShowRestoreDeletedFilesUI(AmazonRestoreDeletedFilesUIConfiguration configuration);

        /// <summary>
        /// Gets the image used for representing show deleted objects button.
        /// </summary>
        object ShowDeletedObjectsButtonImage
        {
            get;
        }

        /// <summary>
        /// Gets a the deleted file image.
        /// </summary>
        /// <param name="extension">Extension.</param>
        /// <param name="smallImage">Indicates whether a small image is specified.</param>
        object GetDeletedFileImageByExtension(string extension, bool smallImage);

        /// <summary>
        /// Gets the deleted directory image.
        /// </summary>
        /// <param name="smallImage">Indicates whether a small image is specified.</param>
        object GetDeletedDirectoryImage(bool smallImage);
    }
}
