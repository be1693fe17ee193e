using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Azure.Contracts.Blobs.FileSystem
{
    /// <summary>
    /// Defines a file system node that is specific for the Azure Blob implementation of file system.
    /// </summary>
    public interface IAzureBlobFileSystemNode
        : IFileSystemNode
    {
        /// <summary>
        /// Gets or sets information about the blob type.
        /// </summary>
        string BlobType
        {
            get; set;
        }
    }
}
