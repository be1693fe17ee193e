using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Azure.Contracts.FilesCommon.PublicLink
{
    /// <summary>
    /// A service for providing public links.
    /// </summary>
    public interface IAzurePublicLinkService
    {
        /// <summary>
        /// Gets a public link according to configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task with the public link.</returns>
        Task<string> GetPublicLinkAsync(
            AzurePublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken));
    }
}
