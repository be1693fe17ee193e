// Missing from the first commit: a bucket's CORS rules read and saved (IAmazonCorsService has no implementation),
// written after the other storages' CORS services: each rule's origins with its methods.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.Cors;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.Cors;

[Export(typeof(IAmazonCorsService))]
internal sealed class AmazonCorsService : IAmazonCorsService
{
	private static readonly (CorsMethods Method, string Name)[] Methods =
	{
		(CorsMethods.Get, "GET"), (CorsMethods.Head, "HEAD"), (CorsMethods.Post, "POST"), (CorsMethods.Put, "PUT"), (CorsMethods.Delete, "DELETE")
	};

	public async Task<CorsConfiguration> GetCorsAsync(string bucketName, IAmazonFileSystemProvider provider, CancellationToken cancellationToken = default(CancellationToken))
	{
		var client = provider.AquireClient();
		try
		{
			var response = await client.GetCORSConfigurationAsync(new GetCORSConfigurationRequest { BucketName = bucketName }, cancellationToken).ConfigureAwait(false);
			var rules = response.Configuration?.Rules ?? new List<CORSRule>();

			return new CorsConfiguration
			{
				Entries = (from rule in rules
						   from origin in rule.AllowedOrigins
						   select new CorsEntry
						   {
							   Value = origin,
							   Methods = Methods.Where(m => rule.AllowedMethods.Contains(m.Name)).Aggregate(CorsMethods.None, (a, m) => a | m.Method)
						   }).ToList()
			};
		}
		catch (AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotFound)
		{
			return new CorsConfiguration { Entries = new List<CorsEntry>() };
		}
		finally
		{
			provider.RevokeClient(client);
		}
	}

	public async Task SetCorsAsync(string bucketName, IAmazonFileSystemProvider provider, CorsConfiguration cors, CancellationToken cancellationToken = default(CancellationToken))
	{
		var client = provider.AquireClient();
		try
		{
			if (cors == null || cors.Entries == null || cors.Entries.Count == 0)
			{
				await client.DeleteCORSConfigurationAsync(new DeleteCORSConfigurationRequest { BucketName = bucketName }, cancellationToken).ConfigureAwait(false);
				return;
			}

			// One rule per set of methods, with the origins that share it.
			var rules = from entry in cors.Entries
						group entry.Value by entry.Methods into g
						select new CORSRule
						{
							AllowedOrigins = g.ToList(),
							AllowedMethods = Methods.Where(m => (g.Key & m.Method) == m.Method).Select(m => m.Name).ToList()
						};

			await client.PutCORSConfigurationAsync(new PutCORSConfigurationRequest
			{
				BucketName = bucketName,
				Configuration = new CORSConfiguration { Rules = rules.ToList() }
			}, cancellationToken).ConfigureAwait(false);
		}
		finally
		{
			provider.RevokeClient(client);
		}
	}
}
