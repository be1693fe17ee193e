/*
 * A file system node that adds the Amazon-specific object and bucket metadata required by
 * IAmazonFileSystemNode to the members inherited from FileSystemNodeBase, all as plain settable
 * properties with no logic of their own.
 */
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.Region;
using JalvaDor.Contracts.Files.FileSystem.Provider;

sealed class AmazonFileNode : FileSystemNodeBase, IAmazonFileSystemNode
{
    /// <inheritdoc/>
    public AmazonRegionInfo BucketLocation { get; set; }

    /// <inheritdoc/>
    public string ETag { get; set; }

    /// <inheritdoc/>
    public string BucketPolicy { get; set; }

    /// <inheritdoc/>
    public AmazonStorageClass StorageClass { get; set; }

    /// <inheritdoc/>
    public AmazonServerSideEncryptionMethod ServerSideEncryptionMethod { get; set; }

    /// <inheritdoc/>
    public AmazonBucketVersioningInfo BucketVersioning { get; set; }
}
