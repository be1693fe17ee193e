// The rest of CloudDirectory (GoogleCloudDirectory.cs): its directory object's delete and existence halves, lost
// with the first commit.
namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class CloudDirectory
    {
        /// <summary>Deletes the directory object ("dir/").</summary>
        public void Delete(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions actualOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(RequestFactory.CreateDeleteRequest(this, this.Uri, accessCondition, actualOptions), actualOptions.RetryPolicy, operationContext);
        }

        public void EndDelete(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        /// <summary>Whether the directory object ("dir/") exists.</summary>
        public bool Exists(ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions actualOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.ExecuteSync(RequestFactory.CreateExistsRequest(this, this.Uri, actualOptions), actualOptions.RetryPolicy, operationContext);
        }

        public bool EndExists(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndExecuteAsync<bool>(asyncResult);
        }

        public Task<bool> ExistsAsync(ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default(CancellationToken))
        {
            return AsyncTaskAdapters.FromAsyncCancellable<ObjectRequestOptions, OperationContext, bool>(this.BeginExists, this.EndExists, options, operationContext, cancellationToken);
        }
    }
}
