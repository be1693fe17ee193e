// The rest of CloudObject (CloudObject.cs): the synchronous and End halves, the states' request and response
// halves, server-side copy and the resumable upload, lost with the first commit.
namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using AccessControl;
    using Util;

    public partial class CloudObject
    {
        /// <summary>The resumable upload session the upload requests are sent to.</summary>
        private string resumableUploadUrl;

        public void DownloadRangeToStream(Stream target, long? offset, long? length, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ArgumentGuard.AssertNotNull("target", target);
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(
                RequestFactory.CreateDownloadRequest(this, this._properties, target, offset, length, accessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext);
        }

        public void EndDownloadRangeToStream(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public void UploadFromStream(Stream source, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            this.UploadFromStreamAsync(source, accessCondition, options, operationContext).GetAwaiter().GetResult();
        }

        private void EndUpload(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public void Delete(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(RequestFactory.CreateDeleteRequest(this, this._properties, accessCondition, modifiedOptions), modifiedOptions.RetryPolicy, operationContext);
        }

        public void EndDelete(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        /// <summary>Reads the object's properties and metadata (HEAD).</summary>
        public void FetchAttributes(ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            RequestBuilder<bool> builder = RequestFactory.CreateExistsRequest(this, this._properties, modifiedOptions);
            builder.ParseResponse = (cmd, response, exception, context) =>
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new StorageException(cmd.Result, "The specified object does not exist.", null);
                }
                RequestFactory.ApplyResponseProperties(this._properties, response);
                return true;
            };
            AsyncResultFactory.ExecuteSync(builder, modifiedOptions.RetryPolicy, operationContext);
        }

        public Task FetchAttributesAsync(CancellationToken cancellationToken = default)
        {
            return Task.Run(() => this.FetchAttributes(), cancellationToken);
        }

        public Acl GetAcl(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.ExecuteSync(RequestFactory.CreateGetAclRequest(this.Client, this.Uri, accessCondition, modifiedOptions, false), modifiedOptions.RetryPolicy, operationContext);
        }

        public Task<Acl> GetAclAsync(AccessCondition accessCondition, ObjectRequestOptions options, OperationContext operationContext, CancellationToken cancellationToken = default)
        {
            return AsyncTaskAdapters.FromAsyncCancellable<AccessCondition, ObjectRequestOptions, OperationContext, Acl>(this.BeginGetAcl, this.EndGetAcl, accessCondition, options, operationContext, cancellationToken);
        }

        public Acl EndGetAcl(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndExecuteAsync<Acl>(asyncResult);
        }

        public void SetAcl(Acl acl, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(RequestFactory.CreateSetAclRequest(this.Client, this.Uri, acl, accessCondition, modifiedOptions, false), modifiedOptions.RetryPolicy, operationContext);
        }

        public void EndSetAcl(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        public void EndSetProperties(IAsyncResult asyncResult)
        {
            AsyncResultFactory.EndExecuteAsync<EmptyResult>(asyncResult);
        }

        /// <summary>Copies the object at <paramref name="source"/> into this one, on the server.</summary>
        public void CopyFromObject(Uri source, AccessCondition sourceAccessCondition = null, AccessCondition destAccessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ArgumentGuard.AssertNotNull("source", source);
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            AsyncResultFactory.ExecuteSync(
                RequestFactory.CreateCopyRequest(this, this._properties, source, sourceAccessCondition, destAccessCondition, modifiedOptions),
                modifiedOptions.RetryPolicy,
                operationContext);
        }

        /// <summary>Starts a resumable upload session (POST, x-goog-resumable: start); returns its URL.</summary>
        public string InitiateResumableUpload(AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.ExecuteSync(this.CreateStringRequest(accessCondition, modifiedOptions), modifiedOptions.RetryPolicy, operationContext);
        }

        /// <summary>Sends the whole stream to the upload session.</summary>
        public void ResumableUploadFromStream(Stream source, string uploadUrl, long length, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            this.resumableUploadUrl = uploadUrl;
            AsyncResultFactory.ExecuteSync(this.CreateOffsetUploadRequest(source, null, source.Position, accessCondition, modifiedOptions), modifiedOptions.RetryPolicy, operationContext);
        }

        /// <summary>Sends the stream from <paramref name="start"/> on to the upload session.</summary>
        public void ResumeUploadFromStream(Stream source, string uploadUrl, long start, long length, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            this.resumableUploadUrl = uploadUrl;
            source.Position = start;
            AsyncResultFactory.ExecuteSync(this.CreateRangeUploadRequest(source, null, start, length, accessCondition, modifiedOptions), modifiedOptions.RetryPolicy, operationContext);
        }

        /// <summary>How many bytes the upload session holds (where to resume).</summary>
        public long GetResumableUploadStatus(string uploadUrl, long length, AccessCondition accessCondition = null, ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            var modifiedOptions = ObjectRequestOptions.ApplyDefaults(options, this.Client);
            return AsyncResultFactory.ExecuteSync(this.CreateLengthQueryRequest(uploadUrl, length, accessCondition, modifiedOptions), modifiedOptions.RetryPolicy, operationContext);
        }

        private sealed partial class ResponseParsers
        {
            /// <summary>The session URL of a started resumable upload (Location).</summary>
            internal string Parse(RequestBuilder<string> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
            {
                return response.Headers[HttpResponseHeader.Location];
            }

            /// <summary>The bytes an upload session holds: "Range: bytes=0-N" is N+1, no Range is 0.</summary>
            internal long Parse(RequestBuilder<long> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
            {
                string range = response.Headers["Range"];
                if (string.IsNullOrEmpty(range))
                {
                    return (int)response.StatusCode == 308 ? 0 : -1;
                }
                return long.Parse(range.Substring(range.LastIndexOf('-') + 1), CultureInfo.InvariantCulture) + 1;
            }
        }

        private sealed partial class UploadState
        {
            internal HttpWebRequest BuildRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
            {
                return HttpWebRequestFactory.Create(uri, "PUT", timeout, this.accessCondition);
            }

            internal void SetHeaders(HttpWebRequest request, OperationContext operationContext)
            {
                ObjectResponseParsers.ApplyRequestProperties(request, this.owner._properties);
                if (this.contentMd5 != null)
                {
                    request.Headers[HttpRequestHeader.ContentMd5] = this.contentMd5;
                }
            }

            internal void Recover(RequestBuilder<EmptyResult> builder, Exception exception, OperationContext operationContext)
            {
                this.source.Position = this.startPosition;
            }

            internal EmptyResult ParseResponse(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
            {
                RequestFactory.ApplyResponseMetadata(this.owner._properties, response);
                this.owner._properties.GetProperties().SetSize(this.source.Position - this.startPosition);
                return new EmptyResult();
            }
        }

        private sealed partial class GetStringState
        {
            internal HttpWebRequest BuildRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
            {
                HttpWebRequest request = HttpWebRequestFactory.Create(uri, "POST", timeout, this.accessCondition);
                request.Headers[Constants.HeaderConstants.Resumable] = "start";
                ObjectResponseParsers.ApplyRequestProperties(request, this.owner._properties);
                return request;
            }
        }

        private sealed partial class OffsetUploadState
        {
            internal HttpWebRequest BuildRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
            {
                return HttpWebRequestFactory.Create(new Uri(this.owner.resumableUploadUrl), "PUT", timeout, this.accessCondition);
            }

            internal void Recover(RequestBuilder<EmptyResult> builder, Exception exception, OperationContext operationContext)
            {
                this.source.Position = this.startPosition;
            }

            internal EmptyResult ParseResponse(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
            {
                RequestFactory.ApplyResponseMetadata(this.owner._properties, response);
                return new EmptyResult();
            }
        }

        private sealed partial class RangeUploadState
        {
            internal HttpWebRequest BuildRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
            {
                HttpWebRequest request = HttpWebRequestFactory.Create(new Uri(this.owner.resumableUploadUrl), "PUT", timeout, this.accessCondition);
                request.Headers[HttpRequestHeader.ContentRange] = this.offset < this.length
                    ? string.Format(CultureInfo.InvariantCulture, "bytes {0}-{1}/{2}", this.offset, this.length - 1, this.length)
                    : string.Format(CultureInfo.InvariantCulture, "bytes */{0}", this.length);
                return request;
            }

            internal void Recover(RequestBuilder<EmptyResult> builder, Exception exception, OperationContext operationContext)
            {
                builder.SourceStream.Position = this.startPosition;
            }

            internal EmptyResult ParseResponse(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
            {
                RequestFactory.ApplyResponseMetadata(this.owner._properties, response);
                return new EmptyResult();
            }
        }

        private sealed partial class LengthQueryState
        {
            internal HttpWebRequest BuildRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
            {
                HttpWebRequest request = HttpWebRequestFactory.Create(new Uri(this.key), "PUT", timeout, this.accessCondition);
                request.Headers[HttpRequestHeader.ContentRange] = string.Format(CultureInfo.InvariantCulture, "bytes */{0}", this.offset);
                return request;
            }
        }
    }
}
