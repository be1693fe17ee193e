/*
 * Returns a public link for an Azure file. It hands the request to the file-system link provider
 * when the service name equals StringLookup.GetString(988786369), and to the blob link provider
 * otherwise.
 */
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using FilePublicLinks;
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;

[Export(typeof(IAzurePublicLinkService))]
sealed class PublicLinkService : IAzurePublicLinkService
{
    [Import]
    Lazy<AzureFilePublicLinkProvider2> AzureBlobPublicLinkService;
    [Import]
    Lazy<AzureFilePublicLinkProvider> AzureFileSystemPublicLinkService;

    public Task<string> GetPublicLinkAsync(AzurePublicLinkRetrievalConfiguration settings, System.Threading.CancellationToken cancellationToken = default)
    {
        // Both providers are Lazy imports, so only the provider that is picked gets created.
        if (settings.ServiceName == StringLookup.GetString(988786369))
        {
            return AzureFileSystemPublicLinkService.Value.RetrieveLinkAsync(settings, cancellationToken);
        }

        return AzureBlobPublicLinkService.Value.RetrieveLinkAsync(settings, cancellationToken);
    }
}
