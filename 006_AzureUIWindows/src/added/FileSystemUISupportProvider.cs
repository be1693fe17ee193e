// Missing from the first commit: what FileSystemUISupportProviderFactory hands the file manager for an Azure
// connection, the image of its file system.

internal sealed class FileSystemUISupportProvider : JalvaDor.Contracts.Files.FileSystem.UI.Support.IFileSystemUISupportProvider
{
    public object FileSystemImage => ResourceStrings.GetBitmapTwo();
}
