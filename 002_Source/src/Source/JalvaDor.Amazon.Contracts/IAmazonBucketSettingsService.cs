/*
 * Declares reading, writing and cache invalidation of AmazonBucketSettings, each keyed by a
 * connection string and bucket node id.
 */
namespace JalvaDor.Amazon.Contracts
{
    public interface IAmazonBucketSettingsService
    {
        AmazonBucketSettings GetBucketSettings(string connectionString, string bucketNodeId);
        void SetBucketSettings(string connectionString, string bucketNodeId, AmazonBucketSettings settings);
        void InvalidateSettingsCache(string connectionString, string bucketNodeId);
    }
}
