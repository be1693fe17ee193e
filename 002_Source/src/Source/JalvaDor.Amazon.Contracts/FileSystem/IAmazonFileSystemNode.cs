using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.Region;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents an amazon file system node (bucket, file, directory).
    /// </summary>
    public interface IAmazonFileSystemNode : IFileSystemNode
    {
        /// <summary>
        /// Represents the location.
        /// </summary>
        AmazonRegionInfo BucketLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the object blob ETag.
        /// </summary>
        string ETag
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the object blob bucket policy.
        /// </summary>
        string BucketPolicy
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the object blob storage class.
        /// </summary>
        AmazonStorageClass StorageClass
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the object blob server-side encryption method.
        /// </summary>
        AmazonServerSideEncryptionMethod ServerSideEncryptionMethod
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the bucket versioning.
        /// </summary>
        AmazonBucketVersioningInfo BucketVersioning
        {
            get;
            set;
        }
    }
}
