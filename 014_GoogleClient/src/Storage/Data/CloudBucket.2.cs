// The rest of CloudBucket (CloudBucket.cs): the synchronous and End halves and the listing, lost with the first commit.
namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using JalvaDor.Google.Client.Storage.AccessControl;

    public partial class CloudBucket
    {
        private ResultSegment<ICloudItem> ListObjectsSegmentedImpl(string prefix, bool useFlatObjectListing, ObjectListingDetails objectListingDetails, int? maxResults, ObjectContinuationToken currentToken, ObjectRequestOptions modOptions, OperationContext operationContext)
        {
            return AsyncResultFactory.ExecuteSync(
                this.ListObjectsSegmentedImpl(prefix, maxResults, useFlatObjectListing, objectListingDetails, modOptions, currentToken),
                modOptions.RetryPolicy,
                operationContext);
        }

        /// <summary>All items under the prefix, segment after segment.</summary>
        public IEnumerable<ICloudItem> ListObjects(string prefix = null, bool useFlatObjectListing = false, ObjectListingDetails objectListingDetails = ObjectListingDetails.None, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectContinuationToken token = null;
            do
            {
                ObjectResultSegment segment = this.ListObjectsSegmented(prefix, useFlatObjectListing, objectListingDetails, null, token, options, operationContext);
                foreach (ICloudItem item in segment.Results)
                {
                    yield return item;
                }
                token = segment.ContinuationToken;
            }
            while (token != null);
        }

        public ObjectResultSegment EndListObjectsSegmented(IAsyncResult asyncResult)
        {
            ResultSegment<ICloudItem> result = AsyncResultFactory.EndExecuteAsync<ResultSegment<ICloudItem>>(asyncResult);
            return new ObjectResultSegment(result.Items, result.ContinuationToken);
        }

        public Task<ObjectResultSegment> ListObjectsSegmentedAsync(string prefix, bool useFlatObjectListing, ObjectListingDetails objectListingDetails, int? maxResults, ObjectContinuationToken currentToken, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<string, bool, ObjectListingDetails, int?, ObjectContinuationToken, ObjectRequestOptions, OperationContext, ObjectResultSegment>(
                this.BeginListObjectsSegmented, this.EndListObjectsSegmented, prefix, useFlatObjectListing, objectListingDetails, maxResults, currentToken, options, operationContext, cancellationToken);
        }

        public void Delete(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(this.DeleteImpl(accessCondition, modOptions), modOptions.RetryPolicy, operationContext);
        }

        public void EndDelete(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public void Create(BucketLocation? location = null, StorageClass? storageClass = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(this.CreateImpl(location, storageClass, modOptions), modOptions.RetryPolicy, operationContext);
        }

        public void EndCreate(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public StorageClass GetStorageClass(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return FromEnum(AsyncResultFactory.ExecuteSync(this.GetStorageClassImpl(accessCondition, modOptions), modOptions.RetryPolicy, operationContext));
        }

        public StorageClass EndGetStorageClass(IAsyncResult asyncResult)
        {
            return FromEnum(AsyncResultFactory.EndExecuteAsync<string>(asyncResult));
        }

        public Task<StorageClass> GetStorageClassAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, StorageClass>(this.BeginGetStorageClass, this.EndGetStorageClass, accessCondition, options, operationContext, cancellationToken);
        }

        public BucketLocation GetLocation(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return FromString(AsyncResultFactory.ExecuteSync(this.GetLocationImpl(accessCondition, modOptions), modOptions.RetryPolicy, operationContext));
        }

        public BucketLocation EndGetLocation(IAsyncResult asyncResult)
        {
            return FromString(AsyncResultFactory.EndExecuteAsync<string>(asyncResult));
        }

        public Task<BucketLocation> GetLocationAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, BucketLocation>(this.BeginGetLocation, this.EndGetLocation, accessCondition, options, operationContext, cancellationToken);
        }

        public Acl GetAcl(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.ExecuteSync(RequestFactory.CreateGetAclRequest(this.Client, this.Uri, accessCondition, modOptions, false), modOptions.RetryPolicy, operationContext);
        }

        public Acl EndGetAcl(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndExecuteAsync<Acl>(asyncResult);
        }

        public Task<Acl> GetAclAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, Acl>(this.BeginGetAcl, this.EndGetAcl, accessCondition, options, operationContext, cancellationToken);
        }

        public void SetAcl(Acl acl, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(RequestFactory.CreateSetAclRequest(this.Client, this.Uri, acl, accessCondition, modOptions, false), modOptions.RetryPolicy, operationContext);
        }

        public void EndSetAcl(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public Acl EndGetDefaultAcl(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndExecuteAsync<Acl>(asyncResult);
        }

        public Task<Acl> GetDefaultAclAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, Acl>(this.BeginGetDefaultAcl, this.EndGetDefaultAcl, accessCondition, options, operationContext, cancellationToken);
        }

        public void EndSetDefaultAcl(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public string EndGetCors(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndExecuteAsync<string>(asyncResult);
        }

        public Task<string> GetCorsAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, string>(this.BeginGetCors, this.EndGetCors, accessCondition, options, operationContext, cancellationToken);
        }

        public void EndSetCors(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }
    }
}
