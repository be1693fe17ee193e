// Missing from the first commit: the link to an object (IAmazonPublicLinkService has no implementation): the plain
// address of the object when its bucket is public, else a pre-signed address that is valid for a while; the links
// made are kept, for the properties panel's FromInternalCacheOnly look-up.
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.BucketAccess;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Contracts.Files.FileSystem.Provider;

[Export(typeof(IAmazonPublicLinkService))]
internal sealed class AmazonPublicLinkService : IAmazonPublicLinkService
{
	/// <summary>How long a pre-signed link stays valid.</summary>
	private static readonly TimeSpan PreSignedLinkLifetime = TimeSpan.FromDays(7);

	[Import]
	private IAmazonFileSystemService fileSystemService = null;

	[Import]
	private IAmazonBucketAccessService bucketAccessService = null;

	private readonly ConcurrentDictionary<string, string> links = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

	public async Task<string> GetPublicLinkAsync(AmazonPublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken))
	{
		var cacheKey = configuration.Project.ID + "|" + configuration.FileSystemNodeID;
		if (configuration.Mode == AmazonPublicLinkRetrievalMode.FromInternalCacheOnly)
			return links.TryGetValue(cacheKey, out var cached) ? cached : null;

		var provider = fileSystemService.GetProvider(configuration.Project);
		var name = provider.GetObjectName(configuration.FileSystemNodeID);

		var mode = configuration.Mode;
		if (mode == AmazonPublicLinkRetrievalMode.Auto)
		{
			var bucketNode = await provider.GetNodeByIDAsync(provider.GetParentBucketID(configuration.FileSystemNodeID), FileSystemNodeProperties.ID | FileSystemNodeProperties.Name, AmazonFileSystemNodeProperties.BucketPolicy, cancellationToken).ConfigureAwait(false);
			var level = await bucketAccessService.GetBucketAccessLevelAsync(configuration.Project, bucketNode, true, cancellationToken).ConfigureAwait(false);
			mode = level == AmazonPublicBucketAccessLevel.Public ? AmazonPublicLinkRetrievalMode.PublicBucket : AmazonPublicLinkRetrievalMode.PreSignedUrl;
		}

		var client = provider.AquireClient();
		try
		{
			string link;
			var service = new Uri(client.Config.ServiceURL);
			if (mode == AmazonPublicLinkRetrievalMode.PublicBucket)
			{
				link = new Uri(service, Uri.EscapeDataString(name.BucketName) + "/" + string.Join("/", Array.ConvertAll((name.Key ?? string.Empty).Split('/'), Uri.EscapeDataString))).AbsoluteUri;
			}
			else
			{
				link = client.GetPreSignedURL(new GetPreSignedUrlRequest
				{
					BucketName = name.BucketName,
					Key = name.Key,
					VersionId = name.VersionID,
					Protocol = service.Scheme == Uri.UriSchemeHttp ? Protocol.HTTP : Protocol.HTTPS,
					Expires = DateTime.UtcNow.Add(PreSignedLinkLifetime)
				});
			}

			links[cacheKey] = link;
			return link;
		}
		finally
		{
			provider.RevokeClient(client);
		}
	}
}
