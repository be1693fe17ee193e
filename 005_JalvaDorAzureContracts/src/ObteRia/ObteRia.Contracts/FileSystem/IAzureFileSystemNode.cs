using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Azure.Contracts.FileSystem
{
    /// <summary>
    /// File system node.
    /// </summary>
    public interface IAzureFileSystemNode : IFileSystemNode
    {
        /// <summary>
        /// Gets or sets the type of the blob, if it could be retrieved.
        /// </summary>
        /// <value>The type of the BLOB, or <c>null</c> if it could not be retrieved.</value>
        string BlobType
        {
            get;
            set;
        }
    }
}
