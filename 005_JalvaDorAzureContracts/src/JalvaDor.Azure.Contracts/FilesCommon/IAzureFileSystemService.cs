using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Azure.Contracts.FilesCommon
{
    /// <summary>
    /// Provides the Azure file system service.
    /// </summary>
    public interface IAzureFileSystemService
    {
        /// <summary>
        /// Gets the named blobs file system provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The named blobs file system provider.</returns>
        IAzureBlobFileSystemProvider GetBlobsProvider(IProject project);

        /// <summary>
        /// Gets the blobs context info provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The blobs context info provider.</returns>
        IFileSystemContextInfoProvider GetBlobsContextInfoProvider(IProject project);

        /// <summary>
        /// Gets the share file system provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The share file system provider.</returns>
        IAzureShareFileSystemProvider GetSharesProvider(IProject project);

        /// <summary>
        /// Gets the shares context info provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The shares context info provider.</returns>
        IFileSystemContextInfoProvider GetSharesContextInfoProvider(IProject project);
    }
}
