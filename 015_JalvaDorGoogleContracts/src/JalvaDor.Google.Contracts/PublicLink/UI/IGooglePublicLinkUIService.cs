/*
 * Contract for showing the public-link UI for a retrieval configuration.
 */
namespace JalvaDor.Google.Contracts.PublicLink.UI
{
  public interface IGooglePublicLinkUIService
  {
    void ShowPublicLinkUI(GooglePublicLinkRetrievalConfiguration configuration);
  }
}
