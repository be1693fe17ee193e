/*
 * Declares showing a public link user interface for a retrieval configuration.
 */
namespace JalvaDor.Azure.Contracts.PublicLink
{
	public interface IAzurePublicLinkUiService
    {
        void ShowPublicLinkUi(AzurePublicLinkRetreivalConfiguration configuration);
    }
}
