/*
 * Supplies the file system image to the shell UI, fetched from ImageResources on every property
 * read.
 */
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using System.ComponentModel.Composition;

internal sealed class FileSystemUISupport :
    IFileSystemUISupportProvider {
    #region Implementation of IFileSystemUISupportProvider

    public object FileSystemImage {
        get {
            return
                ImageResources.GetFileSystemImage();
        }
    }

    #endregion
}
