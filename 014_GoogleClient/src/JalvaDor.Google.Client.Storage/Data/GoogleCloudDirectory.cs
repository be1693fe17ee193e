namespace JalvaDor.Google.Client.Storage.Data
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;

	public partial class CloudDirectory : ICloudItem
	{
		private GoogleStorageClient client;

		private System.Uri uri;

		private CloudBucket bucket;

		private CloudDirectory parent;

		private string prefix;

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDirectory"/> class using an absolute URI to the directory.
		/// </summary>
		/// <param name="uri">A string specifying the URI to the directory.</param>
		/// <param name="client">The storage client.</param>
		internal CloudDirectory(string uri, GoogleStorageClient client)
		{
			ArgumentGuard.AssertNotNull(nameof(uri), uri);
			ArgumentGuard.AssertNotNull(nameof(client), (object)client);

			this.Client = client;

			string delimiter = Uri.EscapeUriString(this.Client.DefaultDelimiter);
			if (!uri.EndsWith(delimiter))
			{
				uri += delimiter;
			}
			this.Uri = UriHelpers.BaseUriCombine(client.BaseUri, uri);
		}

		/// <summary>
		/// Gets the <see cref="GoogleStorageClient"/> object that represents the Object service client.
		/// </summary>
		/// <value>The Object client.</value>
		public GoogleStorageClient Client
		{
			get
			{
				return this.client;
			}
			private set
			{
				this.client = value;
			}
		}

		/// <summary>
		/// Gets the absolute URI to the blob directory.
		/// </summary>
		/// <value>A <see cref="System.Uri"/> specifying the absolute URI to the blob directory.</value>
		public System.Uri Uri
		{
			get
			{
				return this.uri;
			}

			private set
			{
				this.uri = value;
			}
		}

		/// <summary>
		/// Gets a <see cref="CloudBucket"/> object that represents the root bucket in which
		/// this virtual directory resides.
		/// </summary>
		/// <value>The root <see cref="CloudBucket"/> for this virtual directory.</value>
		public CloudBucket Bucket
		{
			get
			{
				if (this.bucket == null)
				{
					this.bucket = new CloudBucket(UriHelpers.GetAbsolutePath(this.Uri, this.Client.IsVirtualDirectoryStyleUri()), this.Client);
				}

				return this.bucket;
			}
		}

		/// <summary>
		/// Gets a <see cref="CloudDirectory"/> object that represents the
		/// parent directory.
		/// </summary>
		/// <value>The parent <see cref="CloudDirectory"/> for this virtual directory, or <c>null</c> if this directory is the root directory for the <see cref="CloudBucket"/>.</value>
		public CloudDirectory Parent
		{
			get
			{
				if (this.parent == null)
				{
					System.Uri parentUri = UriHelpers.GetParentUri(this.Uri, this.Client.DefaultDelimiter, this.Client.IsVirtualDirectoryStyleUri());

					if (parentUri != null)
					{
						this.parent = new CloudDirectory(parentUri.AbsoluteUri, this.Client);
					}
				}

				return this.parent;
			}
		}

		/// <summary>
		/// Gets a value indicating the directory's prefix relative to the bucket.
		/// </summary>
		/// <value>A string with the directory's prefix relative to the bucket.</value>
		public string Prefix
		{
			get
			{
				if (this.prefix == null)
				{
					GeneratePrefix();
				}

				return this.prefix;
			}
		}

		/// <summary>
		/// Generate Prefix.
		/// </summary>
		private void GeneratePrefix()
		{
			string bucketUri = this.Bucket.Uri.ToString();
			if (!bucketUri.EndsWith("/"))
			{
				bucketUri += "/";
			}
			System.Uri bucketFullUriWithSlash = new System.Uri(bucketUri);

			// Unescape to return the original, possibly encoded string.
			this.prefix = System.Uri.UnescapeDataString(bucketFullUriWithSlash.MakeRelativeUri(this.Uri).OriginalString);
		}

		/// <summary>
		/// Returns an enumerable collection of objects that are in this directory.
		/// </summary>
		/// <param name="useFlatBlobListing">If true, return all objects as a flat list, i.e. all objects will have <c>Parent</c> property pointing to
		/// the <see cref="CloudBucket"/> (because they are at the root level).</param>
		/// <param name="objectListingDetails">A <see cref="ObjectListingDetails"/> enumeration describing which items to include in the listing. The default value is <see cref="ObjectListingDetails.None"/>.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <returns>An enumerable collection of objects that implement <see cref="ICloudItem"/> in the directory.</returns>
		public IEnumerable<ICloudItem> ListObjects(bool useFlatBlobListing = false, ObjectListingDetails objectListingDetails = ObjectListingDetails.None, ObjectRequestOptions options = null, OperationContext operationContext = null)
		{
			return this.Bucket.ListObjects(
				this.Prefix,
				useFlatBlobListing,
				objectListingDetails,
				options,
				operationContext);
		}

		/// <summary>
		/// Returns a result segment containing a collection of objects in the directory.
		/// </summary>
		/// <param name="currentToken">A continuation token returned by a previous listing operation. Please use
		/// <c><see cref="CloudDirectory.ListObjectsSegmented(ObjectContinuationToken)"/></c>
		/// to get the segment with default options.
		/// </param>
		/// <returns>A result segment containing objects in the directory, and a continuation token.</returns>
		public ObjectResultSegment ListObjectsSegmented(ObjectContinuationToken currentToken)
		{
			return this.ListObjectsSegmented(false, ObjectListingDetails.None, null, currentToken, null /* options */, null /* operationContext */);
		}

		/// <summary>
		/// Returns a result segment containing a collection of objects in the directory.
		/// </summary>
		/// <param name="useFlatBlobListing">If true, return all objects as a flat list, i.e. all objects will have <c>Parent</c> property pointing to
		/// the <see cref="CloudBucket"/> (because they are at the bucket level).</param>
		/// <param name="objectListingDetails">A <see cref="ObjectListingDetails"/> enumeration describing which items to include in the listing.</param>
		/// <param name="maxResults">A non-negative integer value that indicates the maximum number of results to be returned at a time, up to the per-operation limit of 5000. If this value is <c>null</c>, the maximum possible number of results will be returned, up to 5000.</param>
		/// <param name="currentToken">A continuation token returned by a previous listing operation.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <returns>A result segment containing objects in the bucket.</returns>
		public ObjectResultSegment ListObjectsSegmented(
												bool useFlatBlobListing,
												ObjectListingDetails objectListingDetails,
												int? maxResults,
												ObjectContinuationToken currentToken,
												ObjectRequestOptions options,
												OperationContext operationContext)
		{
			return this.Bucket.ListObjectsSegmented(
				this.Prefix,
				useFlatBlobListing,
				objectListingDetails,
				maxResults,
				currentToken,
				options,
				operationContext);
		}

		/// <summary>
		/// Checks existence of a path, and creates the directory at the path if it does not already exist.
		/// </summary>
		/// <param name="requestOptions">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="checkDirectoryObject">If true, check whether there's a cloud object representing the directory, i.e. a blob ending with a '/'.
		/// <para>If false, only check whether there's any file whose URI begins with the directory's URI.</para>
		/// </param>
		/// <returns><c>true</c> if the directory did not already exist and was created; otherwise <c>false</c>.</returns>
		public bool CreateIfNotExists(ObjectRequestOptions requestOptions = null, OperationContext operationContext = null, bool checkDirectoryObject = false)
		{
			if (checkDirectoryObject && this.Exists(requestOptions, operationContext))
			{
				return false;
			}
			else if (!checkDirectoryObject && this.PathExists(requestOptions, operationContext))
			{
				return false;
			}

			this.Create(requestOptions, operationContext);

			return true;
		}

		/// <summary>
		/// Asynchronously checks existence of a path, and creates the directory at the path if it does not already exist.
		/// </summary>
		/// <remarks>
		/// This API should have "async" in the name but can't for backwards compatibility reasons.
		/// </remarks>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if the directory was created; otherwise <c>false</c> if it already existed.</returns>
		public Task<bool> CreateIfNotExistsAsync(CancellationToken cancellationToken)
		{
			return this.CreateIfNotExistsAsync(null /* requestOptions */, null /* operationContext */, false /* checkDirectoryObject */, cancellationToken);
		}

		/// <summary>
		/// Asynchronously checks existence of a path, and creates the directory at the path if it does not already exist.
		/// </summary>
		/// <param name="requestOptions">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="checkDirectoryObject">If true, check whether there's a cloud object representing the directory, i.e. a blob ending with a '/'.
		/// <para>If false, only check whether there's any file whose URI begins with the directory's URI.</para>
		/// </param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if the directory was created; otherwise <c>false</c> if it already existed.</returns>
		public async Task<bool> CreateIfNotExistsAsync(ObjectRequestOptions requestOptions = null, OperationContext operationContext = null, bool checkDirectoryObject = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (checkDirectoryObject && await this.ExistsAsync(requestOptions, operationContext, cancellationToken).ConfigureAwait(false))
			{
				return false;
			}
			else if (!checkDirectoryObject && await this.PathExistsAsync(requestOptions, operationContext, cancellationToken).ConfigureAwait(false))
			{
				return false;
			}

			await this.CreateAsync(requestOptions, operationContext, cancellationToken).ConfigureAwait(false);

			return true;
		}

		/// <summary>
		/// Creates the directory.
		/// </summary>
		/// <param name="requestOptions">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		public void Create(ObjectRequestOptions requestOptions = null, OperationContext operationContext = null)
		{
			if (requestOptions == null)
			{
				requestOptions = new ObjectRequestOptions()
				{
					PassObjectContentMD5 = false
				};
			}

			ObjectRequestOptions.ApplyDefaults(requestOptions, this.Client);

			// Create an empty directory object by appending a slash at the end
			CloudObject directoryObject = this.Client.GetObjectFromUri(this.Uri);
			directoryObject.Properties.ContentType = "application/volley-directory";
			using (MemoryStream stream = new MemoryStream(new byte[0]))
			{
				directoryObject.UploadFromStream(
					stream,
					null /*accessCondition*/,
					requestOptions, operationContext);
			}
		}

		/// <summary>
		/// Creates the directory.
		/// </summary>
		/// <param name="requestOptions">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public async Task CreateAsync(ObjectRequestOptions requestOptions = null, OperationContext operationContext = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (requestOptions == null)
			{
				requestOptions = new ObjectRequestOptions()
				{
					PassObjectContentMD5 = false
				};
			}

			ObjectRequestOptions.ApplyDefaults(requestOptions, this.Client);

			// Create an empty directory object by appending a slash at the end
			CloudObject directoryObject = this.Client.GetObjectFromUri(this.Uri);
			directoryObject.Properties.ContentType = "application/volley-directory";

			using (MemoryStream stream = new MemoryStream(new byte[0]))
			{
				await directoryObject.UploadFromStreamAsync(
					stream,
					null /*accessCondition*/,
					requestOptions, operationContext, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Check existence of a path.
		/// </summary>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <returns><c>true</c> if path exists; otherwise, <c>false</c>.</returns>
		public bool PathExists(ObjectRequestOptions options = null, OperationContext operationContext = null)
		{
			string prefix = UriHelpers.BaseUriCombine(this.Uri, this.Client.IsVirtualDirectoryStyleUri(), true);
			try
			{
				return this.Bucket.ListObjectsSegmented(prefix, false, ObjectListingDetails.None, 1, null, null, null).Results.Any();
			}
			catch (StorageException ex)
			{
				if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Asynchronously check existence of a path.
		/// </summary>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if path exists; otherwise, <c>false</c>.</returns>
		public async Task<bool> PathExistsAsync(ObjectRequestOptions options = null, OperationContext operationContext = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			string prefix = UriHelpers.BaseUriCombine(this.Uri, this.Client.IsVirtualDirectoryStyleUri(), true);
			try
			{
				ObjectResultSegment segment = await this.Bucket.ListObjectsSegmentedAsync(
					prefix,
					false,
					ObjectListingDetails.None,
					1,
					null,
					null,
					null,
					cancellationToken).ConfigureAwait(false);
				return segment.Results.Any();
			}
			catch (StorageException ex)
			{
				if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Begins an asynchronous operation to determine whether the directory exists.
		/// </summary>
		/// <param name="callback">The callback delegate that will receive notification when the asynchronous operation completes.</param>
		/// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
		/// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
		public ICancellableAsyncResult BeginExists(AsyncCallback callback, object state)
		{
			return this.BeginExists(null /* options */, null /* operationContext */, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous operation to determine whether the directory exists.
		/// </summary>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="callback">The callback delegate that will receive notification when the asynchronous operation completes.</param>
		/// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
		/// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
		public ICancellableAsyncResult BeginExists(ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
		{
			ObjectRequestOptions actualOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
			return AsyncResultFactory.BeginExecuteAsync<bool>(RequestFactory.CreateExistsRequest(this, this.Uri, actualOptions), actualOptions.RetryPolicy, operationContext, callback, state);
		}

		/// <summary>
		/// Performs an asynchronous request to determine whether the Directory exists. 
		/// </summary>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if the CloudDirectory exists, otherwise <c>false</c>.</returns>
		public Task<bool> ExistsAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			return this.ExistsAsync(null /* options */, null /* operationContext */, cancellationToken);
		}

		/// <summary>
		/// Deletes the directory if it exists.
		/// </summary>
		/// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the directory.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <returns><c>true</c> if the directory was deleted; otherwise, <c>false</c>.</returns>
		public bool DeleteIfExists(
			AccessCondition accessCondition = null,
			ObjectRequestOptions options = null,
			OperationContext operationContext = null)
		{
			try
			{
				this.Delete(accessCondition, options, operationContext);
				return true;
			}
			catch (StorageException ex)
			{
				if (ex.RequestInformation.HttpStatusCode == 404)
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes the directory if it exists.
		/// </summary>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that performs the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if the directory was deleted; otherwise, <c>false</c>.</returns>
		public Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken)
		{
			return this.DeleteIfExistsAsync(null /* accessCondition */, null /* options */, null /* operationContext */, cancellationToken);
		}

		/// <summary>
		/// Deletes the directory if it exists.
		/// </summary>
		/// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the directory.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that performs the asynchronous operation. The <see cref="Task.Result"/> property returns <c>true</c> if the directory was deleted; otherwise, <c>false</c>.</returns>
		public async Task<bool> DeleteIfExistsAsync(
			AccessCondition accessCondition = null,
			ObjectRequestOptions options = null,
			OperationContext operationContext = null,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				await this.DeleteAsync(accessCondition, options, operationContext, cancellationToken).ConfigureAwait(false);
				return true;
			}
			catch (StorageException ex)
			{
				if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Begins an asynchronous operation to delete the directory.
		/// </summary>
		/// <param name="callback">The callback delegate that will receive notification when the asynchronous operation completes.</param>
		/// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
		/// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
		public ICancellableAsyncResult BeginDelete(AsyncCallback callback, object state)
		{
			return this.BeginDelete(null /* accessCondition */, null /* options */, null /* operationContext */, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous operation to delete the directory.
		/// </summary>
		/// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the directory.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="callback">The callback delegate that will receive notification when the asynchronous operation completes.</param>
		/// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
		/// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
		public ICancellableAsyncResult BeginDelete(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
		{
			ObjectRequestOptions actualOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
			return AsyncResultFactory.BeginExecuteAsync<EmptyResult>(RequestFactory.CreateDeleteRequest(this, this.Uri, accessCondition, actualOptions), actualOptions.RetryPolicy, operationContext, callback, state);
		}

		/// <summary>
		/// Performs an asynchronous request to delete this <see cref="CloudDirectory"/>.
		/// </summary>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			return this.DeleteAsync(null /* accessCondition */, null /* options */, null /* operationContext */, cancellationToken);
		}

		/// <summary>
		/// Returns a task that performs an asynchronous request to delete this <see cref="CloudDirectory"/>.
		/// </summary>
		/// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the directory.</param>
		/// <param name="options">An object that specifies any additional options for the request.</param>
		/// <param name="operationContext">An object that represents the context for the current operation. This object is used to track requests to the storage service, and to provide additional runtime information about the operation.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> to observe while waiting for a task to complete.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DeleteAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default(CancellationToken))
		{
			return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext>(
				this.BeginDelete,
				this.EndDelete,
				accessCondition,
				options,
				operationContext,
				cancellationToken);
		}

		/// <summary>
		/// Gets a shared access signature for the directory.
		/// </summary>
		/// <param name="policy">The access policy for the shared access signature.</param>
		/// <returns>A shared access signature.</returns>
		public string GetSharedAccessSignature(SharedAccessObjectPolicy policy)
		{
			return this.Bucket.GetSharedAccessSignature(policy);
		}
	}
}
