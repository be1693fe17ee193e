using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.Versioning
{
    /// <summary>
    /// Represents a service for managing amazon file versions.
    /// </summary>
    public interface IAmazonFileVersioningService
    {
        /// <summary>
        /// Restores deleted files.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        void RestoreDeletedFiles(AmazonRestoreDeletedFilesConfiguration configuration);

        /// <summary>
        /// Restores and gets list of restored file's fileSystem node ID.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="deletedFileNodeIDs">Deleted file node ID.</param>
        string[] GetRestoredFileNodeIDs(IProject project, string[] deletedFileNodeIDs);

        /// <summary>
        /// Retrieves bucket versioning.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketFileNodeID">Bucket file node ID.</param>
        /// <param name="allowCachedValue">Allow cached value.</param>
        AmazonBucketVersioningInfo GetBucketVersioning(IProject project, string bucketFileNodeID, bool allowCachedValue = true);
    
        /// <summary>
        /// Invalidates the bucket versioning cach's value.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketFileNodeID">Bucket fileSystem node ID.</param>
        void InvalidateBucketVersioningCache(IProject project, string bucketFileNodeID);
    }
}
