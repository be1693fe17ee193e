/*
 * Builds the operation list for a bulk rename in Amazon S3 and adds details about the source
 * bucket to it. A default rename list builder produces the operation tree and passes its
 * confirmation requests to the caller's callback. A client from the project's provider then reads
 * the source bucket's versioning. Versioning flags are applied down the whole tree. When the
 * source is a single file, the first import operation also gets the version ID, region, rewritten
 * policy and bucket settings.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Amazon.Contracts;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.Operations;

internal sealed class AmazonBulkRenamer
{
	[Import]
	private Lazy<JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationsService> _fileBulkOperationsService;
	[Import]
	private Lazy<JalvaDor.Amazon.Contracts.FileSystem.IAmazonFileSystemService> _amazonFileSystemProviders;
	[Import]
	private Lazy<JalvaDor.Amazon.Contracts.BucketSettings.IAmazonBucketSettingsService> _amazonBucketSettingsService;

	public async Task<FileBulkOperationParameters> BuildRenameListAsync(RenameFileListBuilderParameters parameters, Action<RenameFileListBuilderConfirmationEventArgs> action, CancellationToken cancellationToken)
	{
		// These annotations are set before the default builder is created from the same
		// parameters, so the builder sees them.
		parameters.Annotations[FileBulkOperationAnnotations.FullSourcePath] = null;
		parameters.Annotations[FileBulkOperationAnnotations.ProgressTotalSteps] = 11;

		var builder = _fileBulkOperationsService.Value.GetDefaultRenameFileListBuilder(parameters);
		// Each confirmation request from the builder goes straight to the caller's action, which
		// can answer it during the build.
		builder.ConfirmationRequired += (sender, e) =>
		{
			action(e);
		};

		FileBulkOperationParameters op = await builder.RunBulkOperationAgentAsync(cancellationToken);

		var provider = _amazonFileSystemProviders.Value.GetProvider(parameters.Project);
		var sourceFileName = provider.GetObjectName(parameters.SourceFileNodeID);
		var client = provider.AquireClient();
		try
		{
			var response = await client.GetBucketVersioningAsync(sourceFileName.BucketName, cancellationToken).ConfigureAwait(false);
			var config = response.VersioningConfig;
			// Any status other than Off counts as versioned, so a Suspended bucket still marks
			// operations as versioned.
			var isSourceVersioned = config.Status != VersionStatus.Off;

			_ApplySourceVersioning(op.OperationItems, isSourceVersioned);

			if (sourceFileName.Type == AmazonFileSystemObjectType.File)
			{
				// Only the top-level items are searched, and only the first ImportFile item gets
				// the bucket details.
				var rootOp = op.OperationItems.FirstOrDefault<FileOperationParameters>(x => x.OperationType == FileOperationType.ImportFile);

				if (rootOp != null)
				{
					if (config.Status.Value != VersionStatus.Off)
					{
						rootOp.Annotations[FileBulkOperationAnnotations.SourceObjectVersionId] = sourceFileName.VersionID;
					}

					var loc = await client.GetBucketLocationAsync(sourceFileName.BucketName, cancellationToken).ConfigureAwait(false);
					var region = loc.Location;

					rootOp.Annotations[FileBulkOperationAnnotations.SourceObjectAmazonBucketLocation] = region.ToString();

					var policy = await client.GetBucketPolicyAsync(sourceFileName.BucketName, cancellationToken).ConfigureAwait(false);
					var sourceBucketPolicy = policy.Policy;

					if (!String.IsNullOrWhiteSpace(sourceBucketPolicy))
					{
						var targetFileName = provider.GetObjectName(parameters.TargetFileNodeID);

						sourceBucketPolicy = sourceBucketPolicy.Replace("arn:aws:s3:::" + sourceFileName.BucketName, "arn:aws:s3:::" + targetFileName.BucketName);
						
						rootOp.Annotations[FileBulkOperationAnnotations.SourceObjectAmazonBucketPolicy] = sourceBucketPolicy;
					}

					var bucketSettingsProviders = _amazonBucketSettingsService.Value;
					// Settings are read from the source node but stored as the target's settings,
					// so the target can copy the source bucket's configuration.
					var bucketSettings = await bucketSettingsProviders.GetBucketSettingsAsync(parameters.Project, parameters.SourceFileNodeID, false, cancellationToken).ConfigureAwait(false);

					rootOp.Annotations[FileBulkOperationAnnotations.TargetBucketSettings] = bucketSettings;
				}
			}
		}
		finally
		{
			// The client goes back to the provider even when a bucket call throws.
			provider.RevokeClient(client);
		}

		return op;
	}

	/// <summary>
	/// Walks the tree recursively. When the source is unversioned, no flags are set, but folders
	/// with children still get a mode: Synchronize when versioned, Overwrite when not.
	/// </summary>
	private void _ApplySourceVersioning(FileOperationParameters[] operations, bool isSourceVersioned)
	{
		if (operations == null)
		{
			return;
		}

		foreach (var operation in operations)
		{
			if (isSourceVersioned)
			{
				operation.Annotations[FileBulkOperationAnnotations.SourceObjectVersioned] = true;
				if (operation.OperationType == FileOperationType.CopyFile || operation.OperationType == FileOperationType.MoveFile)
				{
					operation.Annotations[FileBulkOperationAnnotations.PreserveVersions] = true;
				}
			}

			if (operation.Operations != null)
			{
				if (operation.OperationType == FileOperationType.Folder)
				{
					operation.Mode = isSourceVersioned ? FileOperationMode.Synchronize : FileOperationMode.Overwrite;
				}
				_ApplySourceVersioning(operation.Operations, isSourceVersioned);
			}
		}
	}
}
