/*
 * Produces a public link from a retrieval configuration, and reports as an array which retrieval
 * modes that same configuration allows.
 */
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Google.Contracts.PublicLink
{
  public interface IGooglePublicLinkService
  {
    Task<string> GetPublicLinkAsync(GooglePublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken));

    GooglePublicLinkRetrievalMode[] GetAvailableRetrievalModes(GooglePublicLinkRetrievalConfiguration configuration);
  }
}
