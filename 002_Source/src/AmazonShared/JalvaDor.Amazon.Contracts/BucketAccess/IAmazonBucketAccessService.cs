using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.BucketAccess
{
    /// <summary>
    /// Represents a service for manipulating with amazon bucket access.
    /// </summary>
    public interface IAmazonBucketAccessService
    {
        /// <summary>
        /// Gets the public bucket access level.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketNode">Bucket node.</param>
        /// <param name="policyIsSpecified">Determines whether a custom policy is specified.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<AmazonPublicBucketAccessLevel> GetBucketAccessLevelAsync(IProject project, IAmazonFileSystemNode bucketNode, bool policyIsSpecified, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sets the public bucket access level.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="bucketNodeID">Bucket node ID.</param>
        /// <param name="accessLevel">Access level.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task SetBucketAccessLevelAsync(IProject project, string bucketNodeID, AmazonPublicBucketAccessLevel accessLevel, CancellationToken cancellationToken = default(CancellationToken));

    }
}
