// Missing from the first commit: what carries out "New folder" on S3 (the dialog and the host's plan are there,
// nothing made the bucket or the folder). Under the root it makes a bucket, in the region the dialog put in the
// annotations ("Region"); elsewhere a folder, as S3 keeps one: an empty object whose key ends with '/'.
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.Operations;

internal sealed class AmazonDirectoryCreationAgent : AmazonTaskAgent
{
	internal const string RegionAnnotation = "Region";

	[Import]
	private IAmazonFileSystemService fileSystemService = null;

	protected override Task RunAsync(FileOperationParameters parameters, CancellationToken cancellationToken)
	{
		var provider = fileSystemService.GetProvider(parameters.SourceLocation.Project);
		var name = provider.GetObjectName(parameters.SourceLocation.FileSystemNodeID);
		var client = provider.AquireClient();
		try
		{
			if (name.Type == AmazonFileSystemObjectType.Bucket)
				client.PutBucket(new PutBucketRequest { BucketName = name.BucketName, BucketRegionName = parameters.Annotations.GetValueOrDefault<string>(RegionAnnotation) });
			else
				client.PutObject(new PutObjectRequest { BucketName = name.BucketName, Key = name.Key, ContentBody = string.Empty });
		}
		finally
		{
			provider.RevokeClient(client);
		}
		return Task.CompletedTask;
	}
}
