using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.Cors;

namespace JalvaDor.Amazon.Contracts.Cors
{
    /// <summary>
    /// Represents a service for manipulating with amazon cors settings.
    /// </summary>
    public interface IAmazonCorsService
    {
        /// <summary>
        /// Retrieves cors settings.
        /// </summary>
        /// <param name="bucketName">Bucket name.</param>
        /// <param name="provider">File System Provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<CorsConfiguration> GetCorsAsync(string bucketName, IAmazonFileSystemProvider provider, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sets the cors settings.
        /// </summary>
        /// <param name="bucketName">Bucket name.</param>
        /// <param name="provider">File System Provider.</param>
        /// <param name="cors">Cors.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task SetCorsAsync(string bucketName,  IAmazonFileSystemProvider provider, CorsConfiguration cors, CancellationToken cancellationToken = default(CancellationToken));
    }
}
