using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Amazon.Contracts.PublicLink
{
    /// <summary>
    /// Represents a service for the amazon public link.
    /// </summary>
    public interface IAmazonPublicLinkService
    {
        /// <summary>
        /// Retrieves the amazon public link.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<string> GetPublicLinkAsync(AmazonPublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken));
    }
}
