/*
 * Copies one S3 object, or every stored version of it, from a source project's bucket to a target
 * location on a background thread, and reports progress and the outcome through events. Start
 * launches the worker, which reads the target bucket's default storage class and encryption and
 * sends each object to either a single server-side copy or a part-by-part copy, depending on its
 * size. Every version written at the target is recorded in a shared list. If the run fails or
 * Cancel aborts the thread, the recorded versions are deleted before Stopped fires. Each S3 client
 * is taken from a provider and handed back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using Gapotchenko.FX.Threading.Async;

internal sealed class AmazonFileOperationAgent : IFileOperationAgent
{
	[Import]
	private IAmazonFileSystemService fileService;

	[Import]
	private IAmazonS3Helper s3Helper;

	[Import]
	private IAmazonBucketSettingsService bucketSettingsService;

	/// <summary>
	/// Volatile because the worker thread writes it while callers read it through IsRunning.
	/// </summary>
	private volatile bool isRunning;

	private Thread thread;

	// The versions this copy wrote at the target: what a failed or cancelled copy takes back.
	private readonly List<KeyVersion> copiedVersions = new List<KeyVersion>();

	public FileOperationParameters Parameters { get; set; }

	public bool IsRunning => isRunning;

	public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

	public event EventHandler<FileOperationStopEventArgs> Stopped;

	private void AbortCopy(IAmazonFileSystemProvider provider, AmazonFileSystemObjectName targetObject)
	{
		// Errors from the delete are swallowed so the caller can still raise Stopped with the real
		// reason.
		IAmazonS3 S3 = provider.AquireClient();
		try
		{
			s3Helper.DeleteObjects(S3, targetObject.BucketName, copiedVersions);
		}
		catch
		{
		}
		finally
		{
			provider.RevokeClient(S3);
		}
	}

	private void Copy(FileOperationParameters parameters, IAmazonFileSystemProvider sourceProvider, IAmazonFileSystemProvider targetProvider, AmazonFileSystemObjectName source, AmazonFileSystemObjectName target, long? objectSize, bool tryResolveIssues, AmazonStorageClass defaultTargetStorageClass, AmazonServerSideEncryptionMethod defaultTargetEncryption)
	{
		// Version copies pass each version's own size, so only the single-object path without a
		// FileSize annotation asks the source node for its size here.
		if (!objectSize.HasValue)
		{
			objectSize = ((IFileSystemProvider)sourceProvider).GetNodeByID(parameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Size).Size;
		}
		// Objects above this threshold go to the part-by-part copy, and the rest go to a single
		// CopyObject request.
		if (objectSize.Value > 5368709120L)
		{
			Copy(sourceProvider, source, target, objectSize.Value, defaultTargetStorageClass, defaultTargetEncryption);
			return;
		}
		Copy(sourceProvider, targetProvider, source, target, tryResolveIssues, defaultTargetStorageClass, defaultTargetEncryption);
	}

	private void Copy(object parameter)
	{
		// Also set by Start, so IsRunning is already true before the thread is scheduled.
		isRunning = true;
		AmazonFileSystemObjectName targetObject = null;
		FileOperationParameters parameters = (FileOperationParameters)parameter;
		IAmazonFileSystemProvider targetProvider = fileService.GetProvider(parameters.TargetLocation.Project);
		try
		{
			IAmazonFileSystemProvider sourceProvider = fileService.GetProvider(parameters.SourceLocation.Project);
			targetObject = targetProvider.GetObjectName(parameters.TargetLocation.FileSystemNodeID);
			string parentBucketID = targetProvider.GetParentBucketID(parameters.TargetLocation.FileSystemNodeID);
			AmazonBucketSettings bucketSettings = AsyncBridge.RunSynchronously(cancellationToken => bucketSettingsService.GetBucketSettingsAsync(parameters.TargetLocation.Project, parentBucketID, true, cancellationToken));
			AmazonStorageClass defaultStorageClass = bucketSettings.DefaultStorageClass;
			AmazonServerSideEncryptionMethod defaultServerSideEncryptionMethod = bucketSettings.DefaultServerSideEncryptionMethod;
			// Reference comparison of the two project objects. When they differ, the copy grants
			// the target account full control and retries on Forbidden.
			bool crossProject = (object)parameters.SourceLocation.Project != (object)parameters.TargetLocation.Project;
			if (parameters.Annotations.GetFlag(AmazonFileOperationAnnotations.CopyAllVersions))
			{
				AmazonFileSystemObjectName objectName = sourceProvider.GetObjectName(parameters.SourceLocation.FileSystemNodeID);
				IAmazonS3 s3Client = sourceProvider.AquireClient();
				S3ObjectVersion[] versions;
				try
				{
					// Sorted oldest first, so the last version written at the target is the newest
					// one at the source.
					versions = s3Helper.GetAllVersions(s3Client, objectName.BucketName, objectName.Key).OrderBy(v => v.LastModified).ToArray();
				}
				finally
				{
					sourceProvider.RevokeClient(s3Client);
				}
				int copiedCount = 0;
				foreach (S3ObjectVersion version in versions)
				{
					// Delete markers are skipped but still counted in versions.Length. For 4
					// entries with one marker, progress goes 25, 50, 75, and the closing event
					// brings it to 100.
					if (!version.IsDeleteMarker)
					{
						// The same name object is reused, and only its VersionID changes on each
						// pass.
						objectName.VersionID = version.VersionId;
						Copy(parameters, sourceProvider, targetProvider, objectName, targetObject, version.Size, crossProject, defaultStorageClass, defaultServerSideEncryptionMethod);
						copiedCount++;
						OnProgressChanged(new FileOperationProgressChangeEventArgs
						{
							CompletionPercentage = ((versions.Length != 0) ? ((int)((double)copiedCount / (double)versions.Length * 100.0)) : 100)
						});
					}
				}
				OnProgressChanged(new FileOperationProgressChangeEventArgs
				{
					CompletionPercentage = 100
				});
			}
			else
			{
				AmazonFileSystemObjectName sourceObject = sourceProvider.GetObjectName(parameters.SourceLocation.FileSystemNodeID);
				long? objectSize = null;
				object sizeValue;
				if (parameters.Annotations.TryGetValue(AmazonFileOperationAnnotations.FileSize, out sizeValue))
				{
					// The annotation must hold a boxed long. Any other type throws here, and the
					// run ends as a Failure.
					objectSize = (long)sizeValue;
				}
				Copy(parameters, sourceProvider, targetProvider, sourceObject, targetObject, objectSize, crossProject, defaultStorageClass, defaultServerSideEncryptionMethod);
				OnProgressChanged(new FileOperationProgressChangeEventArgs
				{
					BytesTransferred = (objectSize ?? 0),
					CompletionPercentage = 100
				});
			}
			OnStopped(new FileOperationStopEventArgs
			{
				Reason = FileOperationStopReason.Success
			});
		}
		catch (ThreadAbortException)
		{
			// Null only if resolving the target name had not finished, in which case nothing was
			// written and there is nothing to delete.
			if (targetObject != null)
			{
				// copiedVersions holds every version written so far in this run, including earlier
				// versions when all versions are being copied.
				AbortCopy(targetProvider, targetObject);
			}
			OnStopped(new FileOperationStopEventArgs
			{
				Reason = FileOperationStopReason.Cancel
			});
		}
		catch (Exception ex)
		{
			if (targetObject != null)
			{
				AbortCopy(targetProvider, targetObject);
			}
			OnStopped(new FileOperationStopEventArgs
			{
				Reason = FileOperationStopReason.Failure,
				Exception = ex
			});
		}
		finally
		{
			isRunning = false;
		}
	}

	/// <summary>
	/// CompleteMultipartUpload needs each part's number and ETag, so these are taken from the
	/// CopyPart responses in upload order.
	/// </summary>
	private List<PartETag> ConvertPartsToETags(List<CopyPartResponse> sourceParts)
	{
		List<PartETag> list = new List<PartETag>();
		foreach (CopyPartResponse sourcePart in sourceParts)
		{
			list.Add(new PartETag(sourcePart.PartNumber, sourcePart.ETag));
		}
		return list;
	}

	private void Copy(IAmazonFileSystemProvider provider, IAmazonFileSystemProvider targetProvider, AmazonFileSystemObjectName source, AmazonFileSystemObjectName target, bool tryResolveIssues, AmazonStorageClass defaultTargetStorageClass, AmazonServerSideEncryptionMethod defaultTargetEncryption)
	{
		IAmazonS3 S3 = provider.AquireClient();
		try
		{
			CopyObjectRequest request = new CopyObjectRequest
			{
				SourceBucket = source.BucketName,
				SourceKey = source.Key,
				SourceVersionId = source.VersionID,
				DestinationBucket = target.BucketName,
				DestinationKey = target.Key,
				MetadataDirective = S3MetadataDirective.COPY,
				StorageClass = AmazonStorageClassConverter.ToSdkValue(defaultTargetStorageClass),
				ServerSideEncryptionMethod = AmazonServerSideEncryptionMethodConverter.ToSdkValue(defaultTargetEncryption)
			};
			if (tryResolveIssues)
			{
				// The grant gives the target project's canonical account ownership-level access to
				// an object written from another project's client.
				request.Headers["x-amz-grant-full-control"] = string.Format("id={0}", targetProvider.AccountCanonicalId);
				// Up to 10 attempts, with no delay between them. Only Forbidden is retried, and
				// any other error, or Forbidden on the last attempt, propagates.
				for (int attempt = 10; attempt > 0; attempt--)
				{
					try
					{
						// The returned VersionId is recorded so AbortCopy can delete exactly this
						// write later.
						copiedVersions.Add(new KeyVersion { Key = target.Key, VersionId = S3.CopyObject(request).VersionId });
						return;
					}
					catch (AmazonS3Exception ex)
					{
						if (ex.StatusCode != HttpStatusCode.Forbidden || attempt == 1)
						{
							throw;
						}
					}
				}
			}
			else
			{
				copiedVersions.Add(new KeyVersion { Key = target.Key, VersionId = S3.CopyObject(request).VersionId });
			}
		}
		finally
		{
			provider.RevokeClient(S3);
		}
	}

	private void Copy(IAmazonFileSystemProvider provider, AmazonFileSystemObjectName source, AmazonFileSystemObjectName target, long objectSize, AmazonStorageClass defaultTargetStorageClass, AmazonServerSideEncryptionMethod defaultTargetEncryption)
	{
		IAmazonS3 S3 = provider.AquireClient();
		try
		{
			List<CopyPartResponse> list = new List<CopyPartResponse>();
			InitiateMultipartUploadRequest initiateRequest = new InitiateMultipartUploadRequest
			{
				BucketName = target.BucketName,
				Key = target.Key,
				StorageClass = AmazonStorageClassConverter.ToSdkValue(defaultTargetStorageClass),
				ServerSideEncryptionMethod = AmazonServerSideEncryptionMethodConverter.ToSdkValue(defaultTargetEncryption)
			};
			InitiateMultipartUploadResponse initiateResponse = S3.InitiateMultipartUpload(initiateRequest);
			string uploadId = initiateResponse.UploadId;
			// The part size is at least 5 MiB and at least the size divided by 10000, rounded up.
			// This keeps the part count at 10000 or fewer. For 6442450944 bytes the part size is
			// 5242880, giving 1229 parts. For 107374182400 bytes it is 10737419, giving 10000
			// parts.
			long partSize = Math.Max((long)(5 * 1024 * 1024), (objectSize + 9999L) / 10000L);
			int partNumber = 1;
			long position;
			// A zero size runs no iterations and completes the upload with an empty part list.
			for (position = 0L; position < objectSize; position += partSize)
			{
				CopyPartRequest partRequest = new CopyPartRequest
				{
					SourceBucket = source.BucketName,
					SourceKey = source.Key,
					SourceVersionId = source.VersionID,
					DestinationBucket = target.BucketName,
					DestinationKey = target.Key,
					UploadId = uploadId,
					FirstByte = position,
					LastByte = ((position + partSize - 1 >= objectSize) ? (objectSize - 1) : (position + partSize - 1)),
					PartNumber = partNumber
				};
				list.Add(S3.CopyPart(partRequest));
				partNumber++;
			}
			CompleteMultipartUploadRequest completeRequest = new CompleteMultipartUploadRequest
			{
				BucketName = target.BucketName,
				Key = target.Key,
				UploadId = initiateResponse.UploadId,
				PartETags = ConvertPartsToETags(list)
			};
			// Only the completed object's version is recorded. An upload that fails partway leaves
			// no entry here.
			copiedVersions.Add(new KeyVersion { Key = target.Key, VersionId = S3.CompleteMultipartUpload(completeRequest).VersionId });
		}
		finally
		{
			provider.RevokeClient(S3);
		}
	}

	private void OnProgressChanged(FileOperationProgressChangeEventArgs e)
	{
		// Handlers run on the worker thread.
		this.ProgressChanged?.Invoke(this, e);
	}

	private void OnStopped(FileOperationStopEventArgs e)
	{
		this.Stopped?.Invoke(this, e);
	}

	public void Cancel()
	{
		if (IsRunning)
		{
			// Start and Cancel lock the same monitor, so an abort is not issued while Start is
			// inside thread.Start.
			lock (this)
			{
				// Raises ThreadAbortException in the worker. The worker catches it, deletes the
				// recorded versions, and reports Cancel.
				thread.Abort();
			}
		}
	}

	public void Start()
	{
		// An agent without Parameters, or one already running, cannot be started again.
		if (Parameters == null || IsRunning)
		{
			throw new InvalidOperationException();
		}
		isRunning = true;
		try
		{
			// A background thread does not keep the process alive if a copy is still running at
			// exit.
			thread = new Thread(Copy)
			{
				IsBackground = true
			};
			lock (this)
			{
				thread.Start(Parameters);
			}
		}
		catch (Exception e)
		{
			// If the thread could not be created or started, the flag is reset and the failure is
			// reported through Stopped instead of being thrown to the caller.
			isRunning = false;
			OnStopped(new FileOperationStopEventArgs
			{
				Reason = FileOperationStopReason.Failure,
				Exception = e
			});
		}
	}
}
