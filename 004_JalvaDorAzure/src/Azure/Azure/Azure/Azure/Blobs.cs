/*
 * Extension methods that model directories in Azure blob storage as empty marker blobs stored at
 * the directory's own URI, and wrap blob and marker deletion so that a 404 becomes a false result.
 * Each operation has a synchronous form and an async form, and the short async overloads pass
 * default options. The create-if-absent methods first run an existence check and then call the
 * matching create method. In sparse mode the check only looks for the marker blob. Otherwise it
 * treats any blob listed under the directory's prefix as proof that the directory already exists.
 */
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A file-system node for a blob entry that carries the blob's type as text on top of the shared
/// node fields.
/// </summary>
sealed class AzureBlobFileSystemNode :
	FileSystemNodeBase,
	IAzureBlobFileSystemNode
{
	public string BlobType { get; set; }
}

static class StorageBlobExtensions
{
	/// <summary>
	/// Returns false only when the service answers 404, which covers a blob that is already gone.
	/// Any other StorageException propagates to the caller.
	/// </summary>
	public static bool TryDeleteBlob(this CloudBlob @this, DeleteSnapshotsOption deleteSnapshotsOption, AccessCondition accessCondition, BlobRequestOptions options, OperationContext operationContext)
	{
		try
		{
			@this.Delete(deleteSnapshotsOption, accessCondition, options, operationContext);
			return true;
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			return false;
		}
	}

	public static Task<bool> TryDeleteBlobAsync(this CloudBlob @this, CancellationToken cancellationToken)
	{
		return TryDeleteBlobWithOptionsAsync(@this, default, default, default, default, cancellationToken);
	}

	public static async Task<bool> TryDeleteBlobWithOptionsAsync(this CloudBlob @this, DeleteSnapshotsOption deleteSnapshotsOption, AccessCondition accessCondition, BlobRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken)
	{
		try
		{
			await @this.DeleteAsync(deleteSnapshotsOption, accessCondition, options, operationContext, cancellationToken).ConfigureAwait(false);
			return true;
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			return false;
		}
	}

	/// <summary>
	/// Returns true only when a marker blob was uploaded. If sparse is false and the prefix already
	/// lists any blob, no marker is written, so an implied directory never gets one.
	/// </summary>
	public static bool CreateDirectoryIfAbsent
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext,
		bool sparse)
	{
		if (sparse)
		{
			if (DirectoryBlobExists(@this, options, operationContext))
				return false;
		}
		else
		{
			if (DirectoryHasBlobs(@this, options, operationContext))
				return false;
		}

		CreateDirectory(@this, options, operationContext);
		return true;
	}

	/// <summary>
	/// Overwrites any blob already at the directory's URI, because the upload passes a null access
	/// condition.
	/// </summary>
	public static void CreateDirectory
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext)
	{
		//
		// Avoid storing MD5 as this is a wasteful thing for zero-byte blobs.
		//
		if (options == null)
		{
			options = new BlobRequestOptions
			{
				StoreBlobContentMD5 = false
			};
		}

		//
		// Uploading an empty blob of custom content type creates logical
		// directory in the blob storage.
		//
		var blob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		// The marker is told apart from ordinary empty blobs by this content type, taken from
		// StringLookup.
		blob.Properties.ContentType = StringLookup.GetString(988785939);
		using (var stream = new System.IO.MemoryStream(new byte[] { }))
			blob.UploadFromStream(stream, null, options, operationContext);
	}

	public static Task<bool> CreateDirectoryIfAbsentAsync(this CloudBlobDirectory @this, CancellationToken cancellationToken)
	{
		return CreateDirectoryIfAbsentWithOptionsAsync(@this, default, default, false, cancellationToken);
	}

	/// <summary>
	/// Async twin of CreateDirectoryIfAbsent with the same sparse rule and the same return meaning.
	/// </summary>
	public static async Task<bool> CreateDirectoryIfAbsentWithOptionsAsync
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext,
		bool sparse,
		CancellationToken cancellationToken)
	{
		if (sparse)
		{
			if (await DirectoryBlobExistsAsync(@this, options, operationContext, cancellationToken).ConfigureAwait(false))
				return false;
		}
		else
		{
			if (await DirectoryHasBlobsAsync(@this, options, operationContext, cancellationToken).ConfigureAwait(false))
				return false;
		}

		await CreateDirectoryAsync
		(
			@this,
			options,
			operationContext,
			cancellationToken
		)
		.ConfigureAwait(false);

		return true;
	}

	/// <summary>
	/// Async twin of CreateDirectory; it also overwrites and applies default options only when
	/// options is null.
	/// </summary>
	public static async Task CreateDirectoryAsync
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext,
		CancellationToken cancellationToken)
	{
		//
		// Avoid storing MD5 as this is a wasteful thing for zero-byte blobs.
		//
		if (options == null)
		{
			options = new BlobRequestOptions
			{
				StoreBlobContentMD5 = false
			};
		}

		//
		// Uploading an empty blob of custom content type creates logical
		// directory in the blob storage.
		//
		var blob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		blob.Properties.ContentType = StringLookup.GetString(988785939);
		using (var stream = new System.IO.MemoryStream(new byte[] { }))
			await blob.UploadFromStreamAsync(stream, null, options, operationContext, cancellationToken).ConfigureAwait(false);
	}

	/// <summary>
	/// Deletes only the marker blob, not the blobs under the prefix. It returns false on 404, so
	/// deleting a directory that only exists implicitly yields false.
	/// </summary>
	public static bool TryDeleteDirectory
	(
		this CloudBlobDirectory @this,
		AccessCondition accessCondition,
		BlobRequestOptions options,
		OperationContext operationContext)
	{
		try
		{
			DeleteDirectoryBlob(@this, accessCondition, options, operationContext);
			return true;
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			return false;
		}
	}

	public static void DeleteDirectoryBlob
	(
		this CloudBlobDirectory @this,
		AccessCondition accessCondition,
		BlobRequestOptions options,
		OperationContext operationContext)
	{
		var blob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		// The default enum value is passed as the snapshot option.
		blob.Delete(default, accessCondition, options, operationContext);
	}

	public static Task<bool> TryDeleteDirectoryAsync(this CloudBlobDirectory @this, CancellationToken cancellationToken)
	{
		return TryDeleteDirectoryWithOptionsAsync(@this, default, default, default, cancellationToken);
	}

	/// <summary>
	/// Async form of TryDeleteDirectory; only a 404 maps to false, and other failures rethrow.
	/// </summary>
	public static async Task<bool> TryDeleteDirectoryWithOptionsAsync
	(
		this CloudBlobDirectory @this,
		AccessCondition accessCondition,
		BlobRequestOptions options,
		OperationContext operationContext,
		CancellationToken cancellationToken)
	{
		try
		{
			await DeleteDirectoryBlobAsync(@this, accessCondition, options, operationContext, cancellationToken).ConfigureAwait(false);
			return true;
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			return false;
		}
	}

	/// <summary>
	/// Returns the library's task directly rather than awaiting it, so a 404 surfaces as a fault on
	/// that task.
	/// </summary>
	public static Task DeleteDirectoryBlobAsync
	(
		this CloudBlobDirectory @this,
		AccessCondition accessCondition,
		BlobRequestOptions options,
		OperationContext operationContext,
		CancellationToken cancellationToken)
	{
		var blob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		return blob.DeleteAsync(default, accessCondition, options, operationContext, cancellationToken);
	}

	public static bool DirectoryHasBlobs
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext)
	{
		//
		// A hierarchy of more deep paths may exist so
		// check for it in the badly restricted way.
		//

		var directoryBlob = new CloudBlockBlob(@this.Uri);
		// Name is the blob path relative to the container, and it is used as the listing prefix
		// below.
		var name = directoryBlob.Name;

		try
		{
			// A non-flat listing with maxResults 1 stops after the first entry, either a blob or a
			// virtual subdirectory under the prefix. One entry is enough to answer true.
			var r = @this.Container.ListBlobsSegmented(name, false, BlobListingDetails.None, 1, null, null, null);
			return r.Results.Any();
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			// A 404 on the listing, for example a missing container, is reported as no blobs
			// rather than thrown.
			return false;
		}
	}

	public static async Task<bool> DirectoryHasBlobsAsync
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext,
		CancellationToken cancellationToken
	)
	{
		//
		// A hierarchy of more deep paths may exist so
		// check for it in the badly restricted way.
		//

		var directoryBlob = new CloudBlockBlob(@this.Uri);
		var name = directoryBlob.Name;
		try
		{
			// Same one-result prefix listing as DirectoryHasBlobs, with cancellation support.
			var r = await @this.Container.ListBlobsSegmentedAsync(name, false, BlobListingDetails.None, 1, null, null, null, cancellationToken).ConfigureAwait(false);
			return r.Results.Any();
		}
		catch (StorageException ex)
		when (ex.RequestInformation.HttpStatusCode == 404)
		{
			return false;
		}
	}

	public static bool DirectoryBlobExists
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext)
	{
		//
		// Look for a blob by its would-be path.
		//

		var directoryBlob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		// This checks only for the marker blob itself; blobs nested under the prefix do not count,
		// which is what sparse mode relies on.
		return directoryBlob.Exists(options, operationContext);
	}

	public static async Task<bool> DirectoryBlobExistsAsync
	(
		this CloudBlobDirectory @this,
		BlobRequestOptions options,
		OperationContext operationContext,
		CancellationToken cancellationToken)
	{
		//
		// Look for a blob by its would-be path.
		//

		var directoryBlob = new CloudBlockBlob(@this.Uri, @this.ServiceClient.Credentials);
		// Async twin of DirectoryBlobExists; a false result says nothing about the blobs under the
		// prefix.
		return await directoryBlob.ExistsAsync(options, operationContext, cancellationToken).ConfigureAwait(false);
	}
}
