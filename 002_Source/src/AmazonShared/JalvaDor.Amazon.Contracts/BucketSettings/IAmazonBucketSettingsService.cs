using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.BucketSettings
{
    /// <summary>
    /// Represents a service for manipulating with amazon bucket settings.
    /// </summary>
    public interface IAmazonBucketSettingsService
    {
        /// <summary>
        /// Retrieves bucket settings.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketNodeID">Bucket node ID.</param>
        /// <param name="allowCachedValue">Allow the cached value to be returned.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<AmazonBucketSettings> GetBucketSettingsAsync(IProject project, string bucketNodeID, bool allowCachedValue, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sets the bucket settings.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketNodeID">Bucket node ID.</param>
        /// <param name="settings">Bucket settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task SetBucketSettingsAsync(IProject project, string bucketNodeID, AmazonBucketSettings settings, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Invalidates settings cache.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketNodeID">Bucket node ID.</param>
        void InvalidateSettingsCache(IProject project, string bucketNodeID);
    }
}
