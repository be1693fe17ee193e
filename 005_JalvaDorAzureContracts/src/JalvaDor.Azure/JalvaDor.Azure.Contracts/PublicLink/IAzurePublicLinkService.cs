/*
 * Declares getting a public link string from a retrieval configuration.
 */
namespace JalvaDor.Azure.Contracts.PublicLink
{
    public interface IAzurePublicLinkService
    {
        string GetPublicLink(
            AzurePublicLinkRetreivalConfiguration configuration);
    }
}
