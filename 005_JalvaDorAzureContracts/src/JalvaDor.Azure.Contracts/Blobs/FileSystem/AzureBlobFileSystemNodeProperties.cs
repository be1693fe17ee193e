using System;

namespace JalvaDor.Azure.Contracts.Blobs.FileSystem
{
    /// <summary>
    /// Describes the properties of a file system node that are specific for the Azure Blob implementation of file system.
    /// </summary>
    [Flags]
    public enum AzureBlobFileSystemNodeProperties
        : long // NOTE: Must not be a very long enum due to requiring cloning!
    {
        /// <summary>
        /// No properties.
        /// </summary>
        None = 0,
        /// <summary>
        /// Blob type.
        /// </summary>
        BlobType = 1,
    }
}
