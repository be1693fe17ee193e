// The rest of RequestFactory (internal.cs): the request and response halves of its contexts, lost with the first
// commit, and the download request.
using System;
using System.IO;
using System.Net;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.AccessControl;
using JalvaDor.Google.Client.Storage.Data;

static partial class RequestFactory
{
    /// <summary>GET of an object's body (or a byte range of it) into <paramref name="target"/>.</summary>
    internal static RequestBuilder<EmptyResult> CreateDownloadRequest(CloudObject item, ObjectRecord record, Stream target, long? offset, long? length, AccessCondition condition, ObjectRequestOptions options)
    {
        var context = new RangeDownloadContext();
        context.Source = record;
        context.Condition = condition;
        context.RangeStart = offset;
        context.RangeEnd = offset.HasValue && length.HasValue ? offset + length - 1 : null;
        context.Request = new RequestBuilder<EmptyResult>(record.GetUri());
        context.Request.SetRequestOptions(options);
        context.Request.DestinationStream = target;
        context.Request.BuildRequest = (uri, requestContext, timeout, operationContext) =>
        {
            HttpWebRequest request = HttpWebRequestFactory.Create(uri, "GET", timeout, context.Condition);
            if (context.RangeStart.HasValue)
            {
                if (context.RangeEnd.HasValue)
                {
                    request.AddRange(context.RangeStart.Value, context.RangeEnd.Value);
                }
                else
                {
                    request.AddRange(context.RangeStart.Value);
                }
            }
            return request;
        };
        context.Request.SignRequest = item.Client.GetAuthenticationHandler().SignRequest;
        context.Request.Authorizer = item.Client.GetAuthorizer();
        context.Request.ParseResponse = (cmd, response, exception, operationContext) =>
        {
            ApplyResponseProperties(context.Source, response);
            return new EmptyResult();
        };
        long targetStart = target.CanSeek ? target.Position : 0;
        context.Request.RecoveryAction = (cmd, exception, operationContext) =>
        {
            if (target.CanSeek)
            {
                target.Position = targetStart;
                target.SetLength(targetStart);
            }
        };
        return context.Request;
    }

    private sealed partial class DelegateCache
    {
        /// <summary>HEAD of the addressed item.</summary>
        internal HttpWebRequest mw(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            return HttpWebRequestFactory.Create(uri, "HEAD", timeout, null);
        }

        /// <summary>Exists: anything but 404.</summary>
        internal bool mw(RequestBuilder<bool> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return response.StatusCode != HttpStatusCode.NotFound;
        }

        internal EmptyResult mw(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return new EmptyResult();
        }

        internal Acl mw(RequestBuilder<Acl> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return null;
        }

        internal string mw(RequestBuilder<string> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return null;
        }

        internal EmptyResult mx(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return new EmptyResult();
        }

        internal EmptyResult my(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return new EmptyResult();
        }
    }

    private sealed partial class SetAclContext
    {
        internal HttpWebRequest ng(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            return HttpWebRequestFactory.SetAcl(uri, this.IncludeAcl, timeout, this.Condition, operationContext);
        }

        internal EmptyResult ng(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return new EmptyResult();
        }
    }

    private sealed partial class WriteTextContext
    {
        internal HttpWebRequest nm(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            return HttpWebRequestFactory.SetCors(uri, timeout, this.Condition, operationContext);
        }

        internal EmptyResult nm(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            return new EmptyResult();
        }
    }

    /// <summary>Saves an object's properties and metadata: a copy onto itself that replaces them.</summary>
    private sealed partial class DownloadContext
    {
        internal HttpWebRequest oa(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            HttpWebRequest request = HttpWebRequestFactory.Create(uri, "PUT", timeout, this.Condition);
            request.Headers[Constants.HeaderConstants.CopySource] = uri.AbsolutePath;
            request.Headers[Constants.HeaderConstants.MetadataDirective] = "REPLACE";
            return request;
        }

        internal void oa(HttpWebRequest request, OperationContext operationContext)
        {
            ObjectResponseParsers.ApplyRequestProperties(request, this.Source);
        }

        internal EmptyResult oa(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            ApplyResponseMetadata(this.Source, response);
            return new EmptyResult();
        }
    }

    /// <summary>DELETE of the addressed item.</summary>
    private sealed partial class ConditionContext
    {
        internal HttpWebRequest oc(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            return HttpWebRequestFactory.Create(uri, "DELETE", timeout, this.Condition);
        }
    }

    /// <summary>Server-side copy: PUT of the destination with x-goog-copy-source.</summary>
    private sealed partial class CopyContext
    {
        internal HttpWebRequest oh(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
        {
            HttpWebRequest request = HttpWebRequestFactory.Create(uri, "PUT", timeout, this.DestinationCondition);
            request.Headers[Constants.HeaderConstants.CopySource] = this.SourceUri.AbsolutePath;
            if (this.SourceCondition != null && this.SourceCondition.IfMatchETag != null)
            {
                request.Headers["x-goog-copy-source-if-match"] = this.SourceCondition.IfMatchETag;
            }
            return request;
        }

        internal void oh(HttpWebRequest request, OperationContext operationContext)
        {
            if (!string.IsNullOrEmpty(this.Destination.GetProperties().ContentType))
            {
                request.Headers[Constants.HeaderConstants.MetadataDirective] = "REPLACE";
                ObjectResponseParsers.ApplyRequestProperties(request, this.Destination);
            }
        }

        internal EmptyResult oh(RequestBuilder<EmptyResult> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
        {
            ApplyResponseMetadata(this.Destination, response);
            return new EmptyResult();
        }
    }
}
