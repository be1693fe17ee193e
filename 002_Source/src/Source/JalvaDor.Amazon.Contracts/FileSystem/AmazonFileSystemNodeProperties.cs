using System;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents file system node properties.
    /// Used mostly for property request optimization. 
    /// </summary>
    [Flags]
    public enum AmazonFileSystemNodeProperties : long
    {
        /// <summary>
        /// Represents none.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the amazon file system node bucket location property.
        /// </summary>
        BucketLocation = 1,

        /// <summary>
        /// Represents the e tag.
        /// </summary>
        ETag = 2,

        /// <summary>
        /// Represents the bucket policy.
        /// </summary>
        BucketPolicy = 4,

        /// <summary>
        /// Represents the storage class.
        /// </summary>
        StorageClass = 8,

        /// <summary>
        /// Represents the server-side encryption method.
        /// </summary>
        ServerSideEncryptionMethod = 16,

        /// <summary>
        /// Represents the bucket versioning.
        /// </summary>
        BucketVersioning = 32
    }
}
