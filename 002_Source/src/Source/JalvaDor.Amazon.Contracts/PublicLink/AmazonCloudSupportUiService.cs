/*
 * Declares showing the public link UI for a given configuration.
 */
namespace JalvaDor.Amazon.Contracts.PublicLink
{
    public interface IAmazonPublicLinkUiService
    {
        void ShowPublicLinkUi(AmazonPublicLinkRetreivalConfiguration configuration);
    }
}
