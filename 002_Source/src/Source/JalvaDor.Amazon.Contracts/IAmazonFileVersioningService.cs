/*
 * Declares restoring deleted files, cached lookup and invalidation of bucket versioning info, and
 * mapping deleted file node ids to restored ones.
 */
using JalvaDor.Amazon.Contracts.FileSystem;

namespace JalvaDor.Amazon.Contracts
{
    public interface IAmazonFileVersioningService
    {
        void RestoreDeletedFiles(AmazonRestoreDeletedFilesConfiguration configuration);
        AmazonBucketVersioningInfo GetCachedBucketVersioning(string storageConnectionString, string bucketFileNodeId);
        void InvalidateBucketVersioningCache(string storageConnectionString, string bucketFileNodeId);
        string[] GetRestoredFileNodeIDs(string[] deletedFileNodeIDs);
    }
}
