namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using AccessControl;
    using Auth;
    using RetryPolicies;
    using Util;

    /// <summary>
    /// Represents a Cloud Storage Object.
    /// </summary>
    public partial class CloudObject : ICloudItem
    {
        private readonly ObjectRecord _properties;

        /// <summary>
        /// Stores the client.
        /// </summary>
        private GoogleStorageClient client;

        /// <summary>
        /// Stores the bucket.
        /// </summary>
        private CloudBucket bucket;

        /// <summary>
        /// Stores the parent directory.
        /// </summary>
        private CloudDirectory parent;

        /// <summary>
        /// Stores the key.
        /// </summary>
        private string key;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudObject"/> class.
        /// </summary>
        /// <param name="objectName">The cloud object name.</param>
        /// <param name="bucket">The bucket.</param>
        internal CloudObject(string objectName, CloudBucket bucket)
            : this(objectName, new ObjectRecord(), bucket)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudObject"/> class.
        /// </summary>
        /// <param name="objectName">The cloud object name.</param>
        /// <param name="properties">The object record.</param>
        /// <param name="bucket">The bucket.</param>
        internal CloudObject(string objectName, ObjectRecord properties, CloudBucket bucket)
        {
            _properties = properties;
            Bind(objectName);
            Bind(bucket);
            Bind(bucket.Client);
            Bind(UriHelpers.Combine(bucket.Uri, objectName));
        }

        /// <summary>
        /// Gets the Client associated with this ICloudItem.
        /// </summary>
        public GoogleStorageClient Client
        {
            get
            {
                return this.client;
            }
        }

        /// <summary>
        /// Binds the Client to this CloudObject.
        /// </summary>
        /// <param name="cloudClient">The cloud storage client.</param>
        private void Bind(GoogleStorageClient cloudClient)
        {
            this.client = cloudClient;
        }

        /// <summary>
        /// Gets the bucket associated with this object.
        /// </summary>
        public CloudBucket Bucket
        {
            get
            {
                return this.bucket;
            }
        }

        /// <summary>
        /// Binds the container to this CloudObject.
        /// </summary>
        /// <param name="cloudBucket">The cloud bucket.</param>
        private void Bind(CloudBucket cloudBucket)
        {
            this.bucket = cloudBucket;
        }

        /// <summary>
        /// Gets the parent directory.
        /// </summary>
        public CloudDirectory Parent
        {
            get
            {
                if (this.parent == null)
                {
                    var parentUri = UriHelpers.GetParentUri(
                        this.Uri,
                        this.Client.DefaultDelimiter,
                        this.Client.IsVirtualDirectoryStyleUri());
                    if (parentUri != null)
                    {
                        this.parent = new CloudDirectory(parentUri.AbsoluteUri, this.Client);
                    }
                }

                return this.parent;
            }
        }

        /// <summary>
        /// Gets the object's URI.
        /// </summary>
        public Uri Uri
        {
            get
            {
                return this._properties.GetUri();
            }
        }

        /// <summary>
        /// Binds the uri to this CloudObject.
        /// </summary>
        /// <param name="uri">The object URI.</param>
        private void Bind(Uri uri)
        {
            this._properties.ChangeUri(uri);
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// Binds the key.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        private void Bind(string itemName)
        {
            this.key = itemName;
        }

        /// <summary>
        /// Gets the blob properties.
        /// </summary>
        /// <value>The properties of the blob.</value>
        public ObjectProperties Properties
        {
            get
            {
                return this._properties.GetProperties();
            }
        }

        /// <summary>
        /// Gets the user-defined metadata for the object.
        /// </summary>
        /// <value>The user-defined metadata for the object.</value>
        public IDictionary<string, string> Metadata
        {
            get
            {
                return this._properties.GetMetadata();
            }
        }

        /// <summary>
        /// Synchronously downloads the entire blob's contents to a stream.
        /// </summary>
        /// <param name="target">The target stream.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        public void DownloadToStream(
            Stream target,
            AccessCondition accessCondition = null,
            ObjectRequestOptions options = null,
            OperationContext operationContext = null)
        {
            this.DownloadRangeToStream(target, null, null, accessCondition, options, operationContext);
        }

        /// <summary>
        /// Starts an asynchronous operation to download a range of bytes from the blob.
        /// </summary>
        /// <param name="target">A stream to which the blob will be downloaded.</param>
        /// <param name="offset">The offset at which to begin downloading the blob, in bytes.</param>
        /// <param name="length">The length of the range to download, in bytes.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>A range of bytes in a blob object is also called a blob range.</remarks>
        public ICancellableAsyncResult BeginDownloadRangeToStream(
            Stream target,
            long? offset,
            long? length,
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            ArgumentGuard.AssertNotNull("target", target);

            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateDownloadRequest(this, this._properties, target, offset, length, accessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Starts an asynchronous operation to download a range of bytes from the blob.
        /// </summary>
        /// <param name="target">A stream to which the blob will be downloaded.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>A range of bytes in a blob object is also called a blob range.</remarks>
        public ICancellableAsyncResult BeginDownloadRangeToStream(
            Stream target,
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            return this.BeginDownloadRangeToStream(
                target,
                null,
                null,
                accessCondition,
                options,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Initiates an asynchronous operation to download a range
        /// of bytes from the blob.
        /// </summary>
        /// <param name="target">A stream to which the blob will be downloaded.</param>
        /// <param name="offset">The offset at which to begin downloading 
        /// the blob, in bytes.</param>
        /// <param name="length">The length of the range to download, in bytes.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        /// <remarks>A range of bytes in a blob object is also called a blob range.</remarks>
        public Task DownloadRangeToStreamAsync(
            Stream target,
            long? offset,
            long? length,
            AccessCondition accessCondition = default,
            ObjectRequestOptions options = default,
            OperationContext operationContext = default,
            CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<Stream, long?, long?, AccessCondition, ObjectRequestOptions, OperationContext>(
                this.BeginDownloadRangeToStream,
                this.EndDownloadRangeToStream,
                target,
                offset,
                length,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }

        /// <summary>
        /// Starts an asynchronous operation to download a range of bytes from the blob.
        /// </summary>
        /// <param name="target">A stream to which the blob will be downloaded.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        /// <remarks>A range of bytes in a blob object is also called a blob range.</remarks>
        public Task DownloadRangeToStreamAsync(
            Stream target,
            AccessCondition accessCondition = default,
            ObjectRequestOptions options = default,
            OperationContext operationContext = default,
            CancellationToken cancellationToken = default)
        {
            return this.DownloadRangeToStreamAsync(
                target,
                null,
                null,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }

        /// <summary>
        /// Initiates an asynchronous operation to upload the contents of a source stream 
        /// to an object's contents.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object upload. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task UploadFromStreamAsync(
            Stream source,
            AccessCondition accessCondition = default,
            ObjectRequestOptions options = default,
            OperationContext operationContext = default,
            CancellationToken cancellationToken = default)
        {
            ArgumentGuard.AssertNotNull("source", source);

            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);

            operationContext = operationContext ?? new OperationContext();

            var executionTime = modifiedOptions.MaximumExecutionTime.HasValue ?
                 DateTime.Now + modifiedOptions.MaximumExecutionTime.Value
                 : (DateTime?)null;

            string md5 = null;

            // If we are required to do so, we calculate the MD5.
            if (modifiedOptions.PassObjectContentMD5.Value)
            {
                var copyContext = new OperationContext();
                var hasher = new Md5Hasher();
                var startingPosition = source.Position;

                StreamHelper.CopyStream(
                    source,
                    Stream.Null,
                    null,
                    executionTime,
                    true,
                    true,
                    copyContext,
                    hasher);

                source.Position = startingPosition;

                md5 = hasher.GetMd5();
            }

            cancellationToken.ThrowIfCancellationRequested();

            return AsyncTaskAdapters.FromAsyncCancellable(
                    this.BeginUpload,
                    this.EndUpload,
                    source,
                    md5,
                    accessCondition,
                    modifiedOptions,
                    operationContext,
                    cancellationToken);
        }

        /// <summary>
        /// Gets the upload request.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="contentMd5">The MD5 of the content.</param>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <returns>A request builder.</returns>
        private RequestBuilder<EmptyResult> CreateUploadRequest(
            Stream source,
            string contentMd5,
            AccessCondition accessCondition,
            ObjectRequestOptions options)
        {
            var state = new UploadState();
            state.owner = this;
            state.accessCondition = accessCondition;
            state.contentMd5 = contentMd5;
            state.source = source;
            state.startPosition = state.source.Position;

            var builder = new RequestBuilder<EmptyResult>(this.Uri);
            builder.SetRequestOptions(options);
            builder.SourceStream = state.source;
            builder.RecoveryAction = state.Recover;
            builder.BuildRequest = state.BuildRequest;
            builder.SetHeaders = state.SetHeaders;
            builder.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.Client.GetAuthorizer();
            builder.ParseResponse = state.ParseResponse;

            return builder;
        }

        /// <summary>
        /// Begins the upload.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="contentMd5">The md5.</param>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <param name="operationContext">The operation context.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>An ICancellableAsyncResult.</returns>
        private ICancellableAsyncResult BeginUpload(
            Stream source,
            string contentMd5,
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.CreateUploadRequest(source, contentMd5, accessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Gets a request whose response is read as a string.
        /// </summary>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <returns>A request builder.</returns>
        private RequestBuilder<string> CreateStringRequest(AccessCondition accessCondition, ObjectRequestOptions options)
        {
            var state = new GetStringState();
            state.owner = this;
            state.accessCondition = accessCondition;

            var builder = new RequestBuilder<string>(this.Uri);
            builder.SetRequestOptions(options);
            builder.BuildRequest = state.BuildRequest;
            builder.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.Client.GetAuthorizer();
            builder.ParseResponse = ResponseParsers.StringParser ?? (ResponseParsers.StringParser = ResponseParsers.Instance.Parse);

            return builder;
        }

        /// <summary>
        /// Gets the request that uploads the source from an offset.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="contentMd5">The MD5 of the content.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <returns>A request builder.</returns>
        private RequestBuilder<EmptyResult> CreateOffsetUploadRequest(
            Stream source,
            string contentMd5,
            long offset,
            AccessCondition accessCondition,
            ObjectRequestOptions options)
        {
            var state = new OffsetUploadState();
            state.contentMd5 = contentMd5;
            state.offset = offset;
            state.owner = this;
            state.accessCondition = accessCondition;
            state.source = source;
            state.startPosition = state.source.Position;

            var builder = new RequestBuilder<EmptyResult>(this.Uri);
            builder.SetRequestOptions(options);
            builder.SourceStream = state.source;
            builder.RecoveryAction = state.Recover;
            builder.BuildRequest = state.BuildRequest;
            builder.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.Client.GetAuthorizer();
            builder.ParseResponse = state.ParseResponse;

            return builder;
        }

        /// <summary>
        /// Gets the request that uploads a range of the source.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="contentMd5">The MD5 of the content.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <returns>A request builder.</returns>
        private RequestBuilder<EmptyResult> CreateRangeUploadRequest(
            Stream source,
            string contentMd5,
            long offset,
            long length,
            AccessCondition accessCondition,
            ObjectRequestOptions options)
        {
            var state = new RangeUploadState();
            state.contentMd5 = contentMd5;
            state.offset = offset;
            state.length = length;
            state.owner = this;
            state.accessCondition = accessCondition;
            state.startPosition = source.Position;

            var builder = new RequestBuilder<EmptyResult>(this.Uri);
            builder.SetRequestOptions(options);
            builder.SourceStream = source;
            builder.RecoveryAction = state.Recover;
            builder.BuildRequest = state.BuildRequest;
            builder.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.Client.GetAuthorizer();
            builder.ParseResponse = state.ParseResponse;

            return builder;
        }

        /// <summary>
        /// Gets the request that queries a length.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="accessCondition">The access condition.</param>
        /// <param name="options">The options.</param>
        /// <returns>A request builder.</returns>
        private RequestBuilder<long> CreateLengthQueryRequest(
            string key,
            long offset,
            AccessCondition accessCondition,
            ObjectRequestOptions options)
        {
            var state = new LengthQueryState();
            state.key = key;
            state.offset = offset;
            state.accessCondition = accessCondition;

            var builder = new RequestBuilder<long>(this.Uri);
            builder.SetRequestOptions(options);
            builder.BuildRequest = state.BuildRequest;
            builder.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.Client.GetAuthorizer();
            builder.ParseResponse = ResponseParsers.LongParser ?? (ResponseParsers.LongParser = ResponseParsers.Instance.Parse);

            return builder;
        }

        /// <summary>
        /// Deletes this object if it exists.
        /// </summary>
        /// <remarks>This API is provided for convenience.</remarks>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <returns>A value indicating whether this blob did not previously exist on the server and
        /// therefore a delete operation was not actually issued.</returns>
        public bool DeleteIfExists(
            AccessCondition accessCondition = default,
            ObjectRequestOptions options = default,
            OperationContext operationContext = default)
        {
            try
            {
                this.Delete(
                    accessCondition,
                    options,
                    operationContext);
                return true;
            }
            catch (StorageException exception)
            {
                if (exception.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Begins an asynchronous request to delete this object.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for cancelling the operation.</param>
        /// <returns>A bool indicating whether this bucket did not previously exist on the server and
        /// therefore a delete operation was not actually issued.</returns>
        public Task<bool> DeleteIfExistsAsync(
            CancellationToken cancellationToken)
        {
            return this.DeleteIfExistsAsync(
                default,
                default,
                default,
                cancellationToken);
        }

        /// <summary>
        /// Deletes this object if it exists.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">Cancellation token for cancelling the operation.</param>
        /// <returns>A bool indicating whether this bucket did not previously exist on the server and
        /// therefore a delete operation was not actually issued.</returns>
        public async Task<bool> DeleteIfExistsAsync(
            AccessCondition accessCondition = default,
            ObjectRequestOptions options = default,
            OperationContext operationContext = default,
            CancellationToken cancellationToken = default)
        {
            try
            {
                await this.DeleteAsync(
                    accessCondition,
                    options,
                    operationContext,
                    cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (StorageException exception)
            {
                if (exception.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Delete the cloud object. 
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Task resulting from asynchronous operation.</returns>
        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            return this.DeleteAsync(
                default(AccessCondition),
                default(ObjectRequestOptions),
                default(OperationContext),
                cancellationToken);
        }

        /// <summary>
        /// Delete the cloud object. 
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">A <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Task resulting from asynchronous operation.</returns>
        public Task DeleteAsync(
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            CancellationToken cancellationToken = default) =>
            AsyncTaskAdapters.FromAsyncCancellable(
                this.BeginDelete,
                this.EndDelete,
                accessCondition,
                options,
                operationContext,
                cancellationToken);

        /// <summary>
        /// Begins an asynchronous operation to delete the blob.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        public ICancellableAsyncResult BeginDelete(
            AsyncCallback callback,
            object state)
        {
            return this.BeginDelete(
                default,
                default,
                default,
                callback,
                state);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete the object.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        public ICancellableAsyncResult BeginDelete(
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateDeleteRequest(this, this._properties, accessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Initiates an asynchronous operation to fetch
        /// the access control list for the container.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task<Acl> GetAclAsync(
            CancellationToken cancellationToken = default)
        {
            return this.GetAclAsync(
                default(AccessCondition),
                default(ObjectRequestOptions),
                default(OperationContext),
                cancellationToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch
        /// the access control list for the bucket.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>The container's ACL governs access to the container itself, and its permissions do not
        /// apply to blobs.</remarks>
        public ICancellableAsyncResult BeginGetAcl(
            AsyncCallback callback,
            object state)
        {
            return this.BeginGetAcl(
                default,
                default,
                default,
                callback,
                state);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch the access
        /// control list for the object.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>The container's ACL governs access to the container itself, and its permissions do not
        /// apply to blobs.</remarks>
        public ICancellableAsyncResult BeginGetAcl(
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateGetAclRequest(
                    this.Client,
                    this.Uri,
                    accessCondition,
                    modifiedOptions,
                    false),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Initiates an asynchronous operation to upload 
        /// a new access control list for the bucket.
        /// </summary>
        /// <param name="acl">The access control list.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task SetAclAsync(
            Acl acl,
            CancellationToken cancellationToken = default)
        {
            return this.SetAclAsync(
                acl,
                default(AccessCondition),
                default(ObjectRequestOptions),
                default(OperationContext),
                cancellationToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to upload 
        /// a new access control list for the bucket.
        /// </summary>
        /// <param name="acl">The access control list.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>The container's ACL governs access to the container itself, and its permissions do not
        /// apply to blobs.</remarks>
        public ICancellableAsyncResult BeginSetAcl(
            Acl acl,
            AsyncCallback callback,
            object state)
        {
            return this.BeginSetAcl(
                acl,
                default,
                default,
                default,
                callback,
                state);
        }

        /// <summary>
        /// Begins an asynchronous operation to upload 
        /// a new access control list for the bucket.
        /// </summary>
        /// <param name="acl">The access control list.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        /// <remarks>The container's ACL governs access to the container itself, and its permissions do not
        /// apply to blobs.</remarks>
        public ICancellableAsyncResult BeginSetAcl(
            Acl acl,
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateSetAclRequest(
                    this.Client,
                    this.Uri,
                    acl,
                    accessCondition,
                    modifiedOptions,
                    false),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Initiates an asynchronous operation to upload 
        /// a new access control list for the bucket.
        /// </summary>
        /// <param name="acl">The access control list.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task SetAclAsync(
            Acl acl,
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable(
                this.BeginSetAcl,
                this.EndSetAcl,
                acl,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }

        /// <summary>
        /// Gets the shared access signature.
        /// </summary>
        /// <param name="policy">The access policy for obtaining the shared access signature.</param>
        /// <returns>A shared access signature, as a URI query string.</returns>
        public string GetSharedAccessSignature(SharedAccessObjectPolicy policy)
        {
            var uriString = this.Uri.AbsolutePath;
            return SharedAccessSigner.GetSharedAccessSignature(
                ResourceStrings.Get(456127832),
                policy,
                uriString,
                this.Client.Credentials,
                null,
                null).ToString();
        }

        /// <summary>
        /// Begins an asynchronous request to update the properties of this object.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        public ICancellableAsyncResult BeginSetProperties(
            AsyncCallback callback,
            object state)
        {
            return this.BeginSetProperties(
                default,
                default,
                default,
                callback,
                state);
        }

        /// <summary>
        /// Begins an asynchronous request to update the properties of this object.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        public ICancellableAsyncResult BeginSetProperties(
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            AsyncCallback callback,
            object state)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateSetPropertiesRequest(this, this._properties, accessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }

        /// <summary>
        /// Updates the properties of this object.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task SetPropertiesAsync(
            CancellationToken cancellationToken = default)
        {
            return this.SetPropertiesAsync(
                default(AccessCondition),
                default(ObjectRequestOptions),
                default(OperationContext),
                cancellationToken);
        }

        /// <summary>
        /// Updates the properties of this object.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the object. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An <see cref="ObjectRequestOptions"/> object that specifies any additional options for the request.</param>
        /// <param name="operationContext">An <see cref="OperationContext"/> object for tracking the current operation.</param>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>Returns a Task resulting from asynchronous operation.</returns>
        public Task SetPropertiesAsync(
            AccessCondition accessCondition,
            ObjectRequestOptions options,
            OperationContext operationContext,
            CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable(
                this.BeginSetProperties,
                this.EndSetProperties,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }

        /// <summary>
        /// Holds the shared response parsers.
        /// </summary>
        private sealed partial class ResponseParsers
        {
            public static Func<RequestBuilder<string>, HttpWebResponse, Exception, OperationContext, string> StringParser;

            public static Func<RequestBuilder<long>, HttpWebResponse, Exception, OperationContext, long> LongParser;

            public static readonly ResponseParsers Instance = new ResponseParsers();
        }

        /// <summary>
        /// Holds the state of an upload request.
        /// </summary>
        private sealed partial class UploadState
        {
            public long startPosition;

            public CloudObject owner;

            public AccessCondition accessCondition;

            public string contentMd5;

            public Stream source;
        }

        /// <summary>
        /// Holds the state of a string request.
        /// </summary>
        private sealed partial class GetStringState
        {
            public CloudObject owner;

            public AccessCondition accessCondition;
        }

        /// <summary>
        /// Holds the state of a range upload request.
        /// </summary>
        private sealed partial class RangeUploadState
        {
            public long startPosition;

            public string contentMd5;

            public long offset;

            public long length;

            public CloudObject owner;

            public AccessCondition accessCondition;
        }

        /// <summary>
        /// Holds the state of an offset upload request.
        /// </summary>
        private sealed partial class OffsetUploadState
        {
            public long startPosition;

            public string contentMd5;

            public long offset;

            public CloudObject owner;

            public AccessCondition accessCondition;

            public Stream source;
        }

        /// <summary>
        /// Holds the state of a length query request.
        /// </summary>
        private sealed partial class LengthQueryState
        {
            public string key;

            public long offset;

            public AccessCondition accessCondition;
        }
    }
}
