/*
 * Supplies one file-system image chosen by the running OS major version: version 10 or higher gets
 * the modern image, and anything lower gets the classic one.
 */
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using System;

/// <summary>
/// Provides UI-related properties for fileSystemNode objects
/// </summary>
internal sealed class FileSystemImageProvider : IFileSystemUISupportProvider
{
    public object FileSystemImage
    {
        get
        {
            if (Environment.OSVersion.Version.Major >= 10)
                return Icons.GetModernFileSystemImage();

            return Icons.GetClassicFileSystemImage();
        }
    }
}
