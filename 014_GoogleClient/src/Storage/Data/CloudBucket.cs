using System;
using System.IO;
using System.Text;
using System.Xml;
using Google.Http;
using JalvaDor.Google.Client.Storage.AccessControl;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Google.Client.Util;
using JalvaDor.Google.Client.Util.UrlBuilder;
namespace JalvaDor.Google.Client.Storage.Data
{
    /// <summary>
    /// A utility class representing a Bucket created in Google Cloud Storage
    /// </summary>
    public partial class CloudBucket
    {
        private GoogleStorageClient _client;
        private Uri _uri;
        private string _name;
        private DateTime? _creationDate;
        internal CloudBucket(string name, GoogleStorageClient client)
        {
            Name = name;
            Client = client;
            Uri = UriHelpers.Combine(client.BaseUri,Name);
        }
        internal CloudBucket(string name, DateTime creationDate, GoogleStorageClient client)
            : this(name, client)
        {
            CreationDate = creationDate;
        }
        /// <summary>
        /// Gets the instance of GoogleStorageClient which is associated with the bucket.
        /// </summary>
        /// <value>The instance of GoogleStorageClient associated with the bucket.</value>
        public GoogleStorageClient Client
        {
            get
            {
                return _client;
            }
            private set
            {
                _client = value;
            }
        }
        /// <summary>
        /// Gets the complete Uri of the bucket.
        /// </summary>
        /// <value>The complete Uri of the bucket.</value>
        public Uri Uri
        {
            get
            {
                return _uri;
            }
            private set
            {
                _uri = value;
            }
        }
        /// <summary>
        /// Gets the name of the bucket.
        /// </summary>
        /// <value>The name of the bucket.</value>
        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        /// <summary>
        /// Gets the bucket&apos;s creation date.
        /// </summary>
        /// <value>The bucket&apos;s creation date.</value>
        public DateTime? CreationDate
        {
            get
            {
                return _creationDate;
            }
            private set
            {
                _creationDate = value;
            }
        }
        /// <summary>
        /// Returns an enumerable collection of objects that are in this bucket.
        /// </summary>
        /// <param name="currentToken">A continuation token returned by a previous listing operation. Please use
        /// 'null' if this is the first segment</param>
        /// <returns>An enumerable collection of objects that are in this bucket, retrieved lazily.</returns>
        public ObjectResultSegment ListObjectsSegmented(ObjectContinuationToken currentToken)
        {
            return ListObjectsSegmented(default(string), false, ObjectListingDetails.None, default(int?), currentToken, default(ObjectRequestOptions), default(OperationContext));
        }
        /// <summary>
        /// Returns an enumerable collection of the items in the bucket, that are retrieved lazily.
        /// </summary>
        /// <param name="prefix">The blob name prefix.</param>
        /// <param name="useFlatObjectListing">A boolean indicating whether to list blobs in a flat listing, or whether to list
        /// blobs hierarchically, by virtual directory.</param>
        /// <param name="objectListingDetails">A value indicating the <see cref="ObjectListingDetails"/> data to be returned for each blob.</param>
        /// <param name="maxResults">A non-negative integer value that indicates the maximum number of results to be returned at a
        /// time, up to the per-operation limit of 5000. If this value is <c>null</c>, 
        /// the maximum possible number of results will be returned, up to 5000.</param>
        /// <param name="currentToken">A continuation token returned by a previous listing operation.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <returns>A result segment holding the listed items and the continuation token.</returns>
        public ObjectResultSegment ListObjectsSegmented(string prefix, bool useFlatObjectListing, ObjectListingDetails objectListingDetails, int? maxResults, ObjectContinuationToken currentToken, ObjectRequestOptions options, OperationContext operationContext)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            ResultSegment<ICloudItem> iResult = this.ListObjectsSegmentedImpl(prefix, useFlatObjectListing, objectListingDetails, maxResults, currentToken, modOptions, operationContext);
            return new ObjectResultSegment(iResult.Items, (ObjectContinuationToken)iResult.ContinuationToken);
        }
        /// <summary>
        /// Begins an asynchronous operation to return a result segment listing a collection of objects in this bucket with the specified prefix.
        /// </summary>
        /// <param name="prefix">The blob name prefix.</param>
        /// <param name="useFlatObjectListing">A boolean indicating whether to list blobs in a flat listing, or whether to list blobs hierarchically, by virtual directory.</param>
        /// <param name="objectListingDetails">A <see cref="ObjectListingDetails"/> enum describing which items to include in the listing.</param>
        /// <param name="maxResults">A non-negative integer value that indicates the maximum number of results to be returned at a time, up to the per-operation limit of 5000. If this value is <c>null</c>, the maximum possible number of results will be returned, up to 5000.</param>
        /// <param name="currentToken">A continuation token returned by a previous listing operation.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> that references the asynchronous operation.</returns>
        public ICancellableAsyncResult BeginListObjectsSegmented(string prefix, bool useFlatObjectListing, ObjectListingDetails objectListingDetails, int? maxResults, ObjectContinuationToken currentToken, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.ListObjectsSegmentedImpl(prefix, maxResults, useFlatObjectListing, objectListingDetails, modOptions, currentToken),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        private RequestBuilder<ResultSegment<ICloudItem>> ListObjectsSegmentedImpl(string prefix, int? maxResults, bool useFlatBlobListing, ObjectListingDetails objectListingDetails, ObjectRequestOptions modOptions, ObjectContinuationToken currentToken)
        {
            string delim = useFlatBlobListing ? null : this.Client.DefaultDelimiter;
            var builder = new ObjectListRequestBuilder(prefix, maxResults, delim, objectListingDetails);
            builder.Marker = currentToken != null ? currentToken.NextMarker : null;
            var executor = new RequestBuilder<ResultSegment<ICloudItem>>(this.Uri);
            executor.SetRequestOptions(modOptions);
            executor.RetrieveResponseStream = true;
            executor.BuildRequest = (uri, builder1, timeout, cnt) => BucketHttpWebRequestFactory.List(uri, builder);
            executor.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            executor.Authorizer = Client.GetAuthorizer();
            executor.ParseResponse = (expan, resp, ex, ctx) =>
            {
                var bucketResult = new XmlBucketListResultParser(resp.GetResponseStream(), expan, (ee) => ToICloudItem(ee));
                return bucketResult.Result.ToGenericSegment();
            };
            return executor;
        }
        private ICloudItem ToICloudItem(ListingEntry entry)
        {
            var cloudObject = entry as ObjectEntry;
            if (cloudObject != null)
            {
                ObjectRecord record = cloudObject.GetRecord();
                return new CloudObject(cloudObject.ObjectName, record, this);
            }
            var add = entry as StringValueHolder;
            if (add != null)
            {
                return GetDirectoryReference(add.GetValue());
            }
            throw new InvalidOperationException("A list item returned was not a Cloud Object or a Blob Prefix (Virtual directory). Cloud Storage is corruped!");
        }
        /// <summary>
        /// Returns a <see cref="CloudDirectory"/> object that represents a virtual directory within the bucket.
        /// </summary>
        /// <param name="relativeAddress">The name of the directory.</param>
        /// <returns>A directory reference relative to the bucket directory.</returns>
        public CloudDirectory GetDirectoryReference(string relativeAddress)
        {
            ArgumentGuard.AssertNotNullOrEmpty("Directory Name", relativeAddress);
            return new CloudDirectory(UriHelpers.Combine(Uri, relativeAddress).AbsoluteUri, this.Client);
        }
        /// <summary>
        /// Begins an asynchronous request to delete the bucket.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns> 
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginDelete(AsyncCallback callback, object state)
        {
            return BeginDelete(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to delete the bucket.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the bucket. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns> 
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginDelete(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.DeleteImpl(accessCondition, modOptions),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to delete the bucket.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            return this.DeleteAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to delete the bucket.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the bucket. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public Task DeleteAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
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
        /// Deletes the bucket if it exists.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the bucket. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <returns><c>true</c> if the bucket existed and was deleted; otherwise <c>false</c>.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public bool DeleteIfExists(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            try
            {
                this.Delete(accessCondition, options, operationContext);
                return true;
            }
            catch (StorageException ex)
            {
                if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
                {
                    return false;
                }
                throw;
            }
        }
        /// <summary>
        /// Initiates an asynchronous operation to delete the bucket if it exists.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task{TResult}"/> object of type <c>bool</c> that represents the asynchronous operation.</returns>
        public Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken)
        {
            return this.DeleteIfExistsAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to delete the bucket if it exists.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the bucket. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task{TResult}"/> object of type <c>bool</c> that represents the asynchronous operation.</returns>
        public async Task<bool> DeleteIfExistsAsync(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null, CancellationToken cancellationToken = default)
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
                throw;
            }
        }
        private RequestBuilder<EmptyResult> DeleteImpl(AccessCondition accessCondition, ObjectRequestOptions modOptions)
        {
            var executor = new RequestBuilder<EmptyResult>(this.Uri);
            executor.SetRequestOptions(modOptions);
            executor.BuildRequest = (uri, builder, timeout, cnt) => BucketHttpWebRequestFactory.Delete(uri, accessCondition);
            executor.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            executor.ParseResponse = (expan, resp, ex, ctx) => new EmptyResult();
            executor.Authorizer = Client.GetAuthorizer();
            return executor;
        }
        /// <summary>
        /// Checks whether the bucket exists.
        /// </summary>
        /// <param name="requestOptions">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <returns><c>true</c> if the bucket exists; otherwise <c>false</c>.</returns>
        public bool Exists(ObjectRequestOptions requestOptions = null, OperationContext operationContext = null)
        {
            try
            {
                this.ListObjectsSegmented(default(string), false, ObjectListingDetails.None, 1, default(ObjectContinuationToken), requestOptions, operationContext);
            }
            catch (StorageException ex)
            {
                if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.NotFound)
                {
                    return false;
                }
                throw;
            }
            return true;
        }
        private RequestBuilder<EmptyResult> CreateImpl(BucketLocation? location, StorageClass? storageClass, ObjectRequestOptions modOptions)
        {
            var executor = new RequestBuilder<EmptyResult>(this.Uri);
            executor.SetRequestOptions(modOptions);
            executor.BuildRequest = (uri, builder, timeout, cnt) => BucketHttpWebRequestFactory.Add(uri);
            executor.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            executor.ParseResponse = (expan, resp, ex, ctx) => new EmptyResult();
            executor.Authorizer = Client.GetAuthorizer();
            if (((location != null)) || ((storageClass != null)))
            {
                string location1 = "US";
                MemoryStream mStream = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new ASCIIEncoding();
                using (XmlWriter writer = XmlWriter.Create(mStream, settings))
                {
                    writer.WriteStartElement("CreateBucketConfiguration");
                    if (((location != null)))
                    {
                        switch (location.Value)
                        {
                            case BucketLocation.EU:
                                location1 = "EU";
                                break;
                            case BucketLocation.US_EAST1:
                                location1 = "US-EAST1";
                                break;
                            case BucketLocation.US_EAST2:
                                location1 = "US-EAST2";
                                break;
                            case BucketLocation.US_EAST3:
                                location1 = "US-EAST3";
                                break;
                            case BucketLocation.US_CENTRAL1:
                                location1 = "US-CENTRAL1";
                                break;
                            case BucketLocation.US_CENTRAL2:
                                location1 = "US-CENTRAL2";
                                break;
                            case BucketLocation.US_WEST1:
                                location1 = "US-WEST1";
                                break;
                            default:
                                location1 = "US";
                                break;
                        }
                        writer.WriteElementString("LocationConstraint", location1);
                    }
                    if (((storageClass != null)))
                    {
                        string stClass;
                        if ((storageClass == StorageClass.DurableReducedAvailability))
                        {
                            stClass = "DURABLE_REDUCED_AVAILABILITY";
                        }
                        else
                        {
                            stClass = "STANDARD";
                        }
                        writer.WriteElementString("StorageClass", stClass);
                    }
                    writer.WriteEndElement();
                }
                mStream.Position = 0;
                executor.SourceStream = mStream;
            }
            executor.PostProcessResponse = (expan, resp, ex, ctx) => new EmptyResult();
            return executor;
        }
        /// <summary>
        /// Begins an asynchronous request to create the bucket.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns> 
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginCreate(BucketLocation? location, StorageClass? storageClass, AsyncCallback callback, object state)
        {
            return BeginCreate(location, storageClass, default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to create the bucket.
        /// </summary>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns> 
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginCreate(BucketLocation? location, StorageClass? storageClass, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.CreateImpl(location, storageClass, modOptions),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to create the bucket.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public Task CreateAsync(BucketLocation? location = null, StorageClass? storageClass = null, CancellationToken cancellationToken = default)
        {
            return this.CreateAsync(location, storageClass, default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to create the bucket.
        /// </summary>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public Task CreateAsync(BucketLocation? location, StorageClass? storageClass, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<BucketLocation?, StorageClass?, ObjectRequestOptions, OperationContext>(
                this.BeginCreate,
                this.EndCreate,
                location,
                storageClass,
                options,
                operationContext,
                cancellationToken);
        }
        /// <summary>
        /// Creates the bucket if it does not already exist.
        /// </summary>
        /// <param name="requestOptions">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <returns><c>true</c> if the bucket did not already exist and was created; otherwise <c>false</c>.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public bool CreateIfNotExists(BucketLocation? location = default, StorageClass? storageClass = default, ObjectRequestOptions requestOptions = null, OperationContext operationContext = null)
        {
            try
            {
                this.Create(location, storageClass, requestOptions, operationContext);
                return true;
            }
            catch (StorageException ex)
            {
                if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.Conflict &&
                    ex.RequestInformation.ExtendedErrorInformation != null &&
                    ex.RequestInformation.ExtendedErrorInformation.ErrorCode == "BucketAlreadyOwnedByYou")
                {
                    return false;
                }
                throw;
            }
        }
        /// <summary>
        /// Initiates an asynchronous operation to create the bucket if it does not exist.
        /// </summary>
        /// <param name="requestOptions">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task{TResult}"/> object of type <c>bool</c> that represents the asynchronous operation.</returns>
        public async Task<bool> CreateIfNotExistsAsync(BucketLocation? location = default, StorageClass? storageClass = default, ObjectRequestOptions requestOptions = null, OperationContext operationContext = null, CancellationToken cancellationToken = default)
        {
            try
            {
                await this.CreateAsync(location, storageClass, requestOptions, operationContext, cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (StorageException ex)
            {
                if (ex.RequestInformation.HttpStatusCode == (int)HttpStatusCode.Conflict &&
                    ex.RequestInformation.ExtendedErrorInformation != null &&
                    ex.RequestInformation.ExtendedErrorInformation.ErrorCode == "BucketAlreadyOwnedByYou")
                {
                    return false;
                }
                throw;
            }
        }
        private static StorageClass FromEnum(string locCons)
        {
            if (locCons == null)
            {
                throw new ArgumentNullException("locCons");
            }
            if (locCons == "DURABLE_REDUCED_AVAILABILITY")
            {
                return StorageClass.DurableReducedAvailability;
            }
            else
            {
                return StorageClass.Standard;
            }
        }
        private RequestBuilder<string> GetStorageClassImpl(AccessCondition accessCondition, ObjectRequestOptions modOptions)
        {
            RequestBuilder<string> executor = new RequestBuilder<string>(this.Uri);
            executor.SetRequestOptions(modOptions);
            executor.RetrieveResponseStream = true;
            executor.BuildRequest = (uri, builder, timeout, cnt) => BucketHttpWebRequestFactory.GetStorageClass(uri, accessCondition);
            executor.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            executor.Authorizer = Client.GetAuthorizer();
            executor.ParseResponse = (expan, resp, ex, ctx) =>
            {
                var sct = new XmlStorageClassResultParser(resp.GetResponseStream());
                return sct.ResultClass;
            };
            return executor;
        }
        /// <summary>
        /// Begins an asynchronous request to return the storage class for the bucket.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetStorageClass(AsyncCallback callback, object state)
        {
            return BeginGetStorageClass(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to return the storage class for the bucket.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetStorageClass(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.GetStorageClassImpl(accessCondition, modOptions),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to return the storage class for the bucket.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object of type <see cref="StorageClass"/> that represents the current operation.</returns>
        public Task<StorageClass> GetStorageClassAsync(CancellationToken cancellationToken = default)
        {
            return this.GetStorageClassAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        private static BucketLocation FromString(string location)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }
            switch (location)
            {
                case "EU":
                    return BucketLocation.EU;
                case "US-EAST1":
                    return BucketLocation.US_EAST1;
                case "US-EAST2":
                    return BucketLocation.US_EAST2;
                case "US-EAST3":
                    return BucketLocation.US_EAST3;
                case "US-CENTRAL1":
                    return BucketLocation.US_CENTRAL1;
                case "US-CENTRAL2":
                    return BucketLocation.US_CENTRAL2;
                case "US-WEST1":
                    return BucketLocation.US_WEST1;
                default:
                    return BucketLocation.US;
            }
        }
        private RequestBuilder<string> GetLocationImpl(AccessCondition accessCondition, ObjectRequestOptions modOptions)
        {
            RequestBuilder<string> executor = new RequestBuilder<string>(this.Uri);
            executor.SetRequestOptions(modOptions);
            executor.RetrieveResponseStream = true;
            executor.BuildRequest = (uri, builder, timeout, cnt) => BucketHttpWebRequestFactory.GetLocation(uri, accessCondition);
            executor.SignRequest = this.Client.GetAuthenticationHandler().SignRequest;
            executor.Authorizer = Client.GetAuthorizer();
            executor.ParseResponse = (expan, resp, ex, ctx) =>
            {
                var sctp = new XmlBucketLocationResultParser(resp.GetResponseStream());
                return sctp.ResultClass;
            };
            return executor;
        }
        /// <summary>
        /// Begins an asynchronous request to return the location where the bucket is stored.
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetLocation(AsyncCallback callback, object state)
        {
            return BeginGetLocation(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to return the location where the bucket is stored.
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetLocation(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                this.GetLocationImpl(accessCondition, modOptions),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to return the location where the bucket is stored.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object of type <see cref="BucketLocation"/> that represents the current operation.</returns>
        public Task<BucketLocation> GetLocationAsync(CancellationToken cancellationToken = default)
        {
            return this.GetLocationAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to return the permissions for the bucket. 
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>  
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetAcl(AsyncCallback callback, object state)
        {
            return this.BeginGetAcl(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to return the permissions for the bucket. 
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>  
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetAcl(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateGetAclRequest(this.Client, this.Uri, accessCondition, modOptions, false),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to return the permissions for the bucket.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object of type <see cref="Acl"/> that represents the current operation.</returns>
        public Task<Acl> GetAclAsync(CancellationToken cancellationToken = default)
        {
            return this.GetAclAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the permissions for the bucket. 
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetAcl(Acl acl, AsyncCallback callback, object state)
        {
            return this.BeginSetAcl(acl, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the permissions for the bucket. 
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetAcl(Acl acl, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateSetAclRequest(this.Client, this.Uri, acl, accessCondition, modOptions, false),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the permissions for the bucket.
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetAclAsync(Acl acl, CancellationToken cancellationToken = default)
        {
            return this.SetAclAsync(acl, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the permissions for the bucket.
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetAclAsync(Acl acl, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<Acl, AccessCondition, ObjectRequestOptions, OperationContext>(
                this.BeginSetAcl,
                this.EndSetAcl,
                acl,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to return the default permissions for the bucket's objects. 
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>  
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetDefaultAcl(AsyncCallback callback, object state)
        {
            return this.BeginGetDefaultAcl(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to return the default permissions for the bucket's objects. 
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>  
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetDefaultAcl(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateGetAclRequest(this.Client, this.Uri, accessCondition, modOptions, true),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to return the default permissions for the bucket's objects.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object of type <see cref="Acl"/> that represents the current operation.</returns>
        public Task<Acl> GetDefaultAclAsync(CancellationToken cancellationToken = default)
        {
            return this.GetDefaultAclAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the default permissions for the bucket's objects. 
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetDefaultAcl(Acl acl, AsyncCallback callback, object state)
        {
            return this.BeginSetDefaultAcl(acl, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the default permissions for the bucket's objects. 
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetDefaultAcl(Acl acl, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateSetAclRequest(this.Client, this.Uri, acl, accessCondition, modOptions, true),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the default permissions for the bucket's objects.
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the bucket.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetDefaultAclAsync(Acl acl, CancellationToken cancellationToken = default)
        {
            return this.SetDefaultAclAsync(acl, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the default permissions for the bucket's objects.
        /// </summary>
        /// <param name="acl">The <see cref="Acl"/> object representing the permissions to apply for the objects.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetDefaultAclAsync(Acl acl, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<Acl, AccessCondition, ObjectRequestOptions, OperationContext>(
                this.BeginSetDefaultAcl,
                this.EndSetDefaultAcl,
                acl,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to return the CORS configuration for the bucket. 
        /// </summary>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>  
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetCors(AsyncCallback callback, object state)
        {
            return this.BeginGetCors(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to return the CORS configuration for the bucket. 
        /// </summary>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>    
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginGetCors(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateReadTextRequest(this.Client, this.Uri, accessCondition, modOptions, false),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to return the CORS configuration for the bucket.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object of type <c>string</c> that represents the current operation.</returns>
        public Task<string> GetCorsAsync(CancellationToken cancellationToken = default)
        {
            return this.GetCorsAsync(default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the CORS rules for the bucket. 
        /// </summary>
        /// <param name="cors">The CORS configuration to apply for the bucket.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetCors(string cors, AsyncCallback callback, object state)
        {
            return this.BeginSetCors(cors, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), callback, state);
        }
        /// <summary>
        /// Begins an asynchronous request to configure the CORS rules for the bucket. 
        /// </summary>
        /// <param name="cors">The CORS configuration to apply for the bucket.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="callback">The method to be called when the asynchronous operation completes.</param>
        /// <param name="state">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>An <see cref="ICancellableAsyncResult"/> object representing the asynchronous operation.</returns>
        /// <exception cref="StorageException">If a storage service error occurred during the operation.</exception>
        public ICancellableAsyncResult BeginSetCors(string cors, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, AsyncCallback callback, object state)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.BeginExecuteAsync(
                RequestFactory.CreateWriteTextRequest(this.Client, this.Uri, cors, accessCondition, modOptions),
                modOptions.RetryPolicy,
                operationContext,
                callback,
                state);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the CORS rules for the bucket.
        /// </summary>
        /// <param name="cors">The CORS configuration to apply for the bucket.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetCorsAsync(string cors, CancellationToken cancellationToken = default)
        {
            return this.SetCorsAsync(cors, default(AccessCondition), default(ObjectRequestOptions), default(OperationContext), cancellationToken);
        }
        /// <summary>
        /// Initiates an asynchronous operation to configure the CORS rules for the bucket.
        /// </summary>
        /// <param name="cors">The CORS configuration to apply for the bucket.</param>
        /// <param name="accessCondition">An <see cref="AccessCondition"/> object that represents the access conditions for the blob. If <c>null</c>, no condition is used.</param>
        /// <param name="options">An object that specifies any additional options for the request. Please use <c>null</c> to indicate default options.</param>
        /// <param name="operationContext">An object that represents the context for the current operation. Please use <c>null</c> to indicate a default context.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to use to cancel the operation.</param>
        /// <returns>A <see cref="Task"/> object that represents the current operation.</returns>
        public Task SetCorsAsync(string cors, AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<string, AccessCondition, ObjectRequestOptions, OperationContext>(
                this.BeginSetCors,
                this.EndSetCors,
                cors,
                accessCondition,
                options,
                operationContext,
                cancellationToken);
        }
        /// <summary>
        /// Gets a shared access signature URL for the bucket.
        /// </summary>
        /// <param name="policy">The shared access policy to apply to the bucket.</param>
        /// <returns>A shared access signature Uri for the bucket, with the shared access policy applied.</returns>
        public string GetSharedAccessSignature(SharedAccessObjectPolicy policy)
        {
            string resourceName = Uri.AbsolutePath;
            return SharedAccessSigner.GetSharedAccessSignature(
                "BUCKET",
                policy,
                resourceName,
                this.Client.Credentials,
                (string)null, (string)null).ToString();
        }
    }
}
