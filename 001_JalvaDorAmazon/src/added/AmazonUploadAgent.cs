// Missing from the first commit: the upload of a file from another storage (the local disk) into S3. The copy agent
// copies only between S3 objects, and nothing put a local file into a bucket. The file is read through its own
// provider and written with PutObject, with the target bucket's default storage class and encryption, as the copy
// agent applies them.
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

internal sealed class AmazonUploadAgent : AmazonTaskAgent
{
	[Import]
	private IAmazonFileSystemService fileSystemService = null;

	[Import]
	private IFileSystemProviderService fileSystemProviderService = null;

	[Import]
	private IAmazonBucketSettingsService bucketSettingsService = null;

	protected override async Task RunAsync(FileOperationParameters parameters, CancellationToken cancellationToken)
	{
		var source = fileSystemProviderService.GetProvider(parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName);
		var target = fileSystemService.GetProvider(parameters.TargetLocation.Project);
		var targetName = target.GetObjectName(parameters.TargetLocation.FileSystemNodeID);
		var settings = await bucketSettingsService.GetBucketSettingsAsync(parameters.TargetLocation.Project, target.GetParentBucketID(parameters.TargetLocation.FileSystemNodeID), true, cancellationToken).ConfigureAwait(false);

		using (var stream = await source.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = parameters.SourceLocation.FileSystemNodeID }, cancellationToken).ConfigureAwait(false))
		{
			var request = new PutObjectRequest
			{
				BucketName = targetName.BucketName,
				Key = targetName.Key,
				InputStream = stream,
				AutoCloseStream = false,
				StorageClass = AmazonStorageClassConverter.ToSdkValue(settings.DefaultStorageClass),
				ServerSideEncryptionMethod = AmazonServerSideEncryptionMethodConverter.ToSdkValue(settings.DefaultServerSideEncryptionMethod)
			};
			request.StreamTransferProgress += (s, e) => OnProgressChanged(new FileOperationProgressChangeEventArgs { BytesTransferred = e.TransferredBytes, CompletionPercentage = e.PercentDone });

			var client = target.AquireClient();
			try
			{
				await client.PutObjectAsync(request, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				target.RevokeClient(client);
			}
		}
	}
}
