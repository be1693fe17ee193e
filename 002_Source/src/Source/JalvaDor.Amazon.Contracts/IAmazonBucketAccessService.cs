/*
 * Declares a public/private access level and a service that reads it from a bucket node and sets
 * it by node id, each through a storage connection string.
 */
using JalvaDor.Amazon.Contracts.FileSystem;

namespace JalvaDor.Amazon.Contracts
{
    public enum AmazonPublicBucketAccessLevel
    {
        // ReSharper disable InconsistentNaming
        Public,
        Private,
        // ReSharper restore InconsistentNaming
    }

    public interface IAmazonBucketAccessService
    {
        AmazonPublicBucketAccessLevel GetBucketAccessLevel(string storageConnectionString, IAmazonFileSystemNode bucketNode, bool policyIsSpecified);
        void SetBucketAccessLevel(string storageConnectionString, string bucketNodeId, AmazonPublicBucketAccessLevel accessLevel);
    }
}
