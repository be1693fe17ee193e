/*
 * Builds ready-to-run RequestBuilder objects for object operations: existence checks, deletes,
 * copies, ACL reads and writes, text reads and writes, and property updates. It also has two
 * helpers that copy response headers onto an ObjectRecord. Each factory sets the options, a build
 * delegate, the client's signing delegate and authorizer, and a parse delegate, then returns the
 * builder for the caller to run. Delegates that carry no per-call state are created once and kept
 * in DelegateCache's static fields. Delegates that need a condition, URI or record are bound to a
 * fresh context object, so each returned builder carries its own state.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Client.Storage.AccessControl;

static partial class RequestFactory
{
	/// <summary>
	/// Gives the record a freshly parsed properties object and the metadata from the response
	/// headers, instead of merging field by field as ApplyResponseMetadata does.
	/// </summary>
	internal static void ApplyResponseProperties(ObjectRecord record, HttpWebResponse response)
	{
		ObjectProperties properties = ObjectResponseParsers.GetProperties(response);
		record.SetProperties(properties);
		record.SetMetadata(ObjectResponseParsers.GetMetadata(response));
	}

	/// <summary>
	/// Resolves the record's URI and defers to the Uri overload, so both overloads produce the same
	/// request.
	/// </summary>
	internal static RequestBuilder<bool> CreateExistsRequest(ICloudItem item, ObjectRecord record, ObjectRequestOptions options)
	{
		return CreateExistsRequest(item, record.GetUri(), options);
	}

	internal static RequestBuilder<bool> CreateExistsRequest(ICloudItem item, Uri uri, ObjectRequestOptions options)
	{
		RequestBuilder<bool> request = new RequestBuilder<bool>(uri);
		request.SetRequestOptions(options);

		// Created on the first call and stored in DelegateCache, then reused by later calls, since
		// it captures no per-call state; every cached parser below follows the same pattern.
		request.BuildRequest = DelegateCache.CachedRequestBuilder ?? (DelegateCache.CachedRequestBuilder = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(DelegateCache.Instance.mw));
		// Bound to the handler instance returned at this moment; the handler is not looked up
		// again when the request is signed.
		request.SignRequest = new Action<HttpWebRequest, OperationContext>(item.Client.GetAuthenticationHandler().SignRequest);
		request.Authorizer = item.Client.GetAuthorizer();
		request.ParseResponse = DelegateCache.CachedExistsParser ?? (DelegateCache.CachedExistsParser = new Func<RequestBuilder<bool>, HttpWebResponse, Exception, OperationContext, bool>(DelegateCache.Instance.mw));

		return request;
	}

	internal static RequestBuilder<EmptyResult> CreateDeleteRequest(ICloudItem item, ObjectRecord record, AccessCondition condition, ObjectRequestOptions options)
	{
		return CreateDeleteRequest(item, record.GetUri(), condition, options);
	}

	internal static RequestBuilder<EmptyResult> CreateDeleteRequest(ICloudItem item, Uri uri, AccessCondition condition, ObjectRequestOptions options)
	{
		// A fresh context holds the condition, and the build delegate is bound to that instance,
		// so the condition travels with this request rather than with a shared cached delegate.
		ConditionContext context = new ConditionContext();
		context.Condition = condition;
		RequestBuilder<EmptyResult> request = new RequestBuilder<EmptyResult>(uri);
		request.SetRequestOptions(options);

		request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.oc);
		request.SignRequest = new Action<HttpWebRequest, OperationContext>(item.Client.GetAuthenticationHandler().SignRequest);
		request.Authorizer = item.Client.GetAuthorizer();
		request.ParseResponse = DelegateCache.CachedObjectParser ?? (DelegateCache.CachedObjectParser = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(DelegateCache.Instance.mw));

		return request;
	}

	/// <summary>
	/// Merges rather than replaces. ETag and LastModified keep their old values when the response
	/// has none (null), and Size changes only when the response reports a positive value. Example:
	/// with a stored size of 1024, a response size of 0 leaves 1024, while a response size of 2048
	/// sets 2048.
	/// </summary>
	internal static void ApplyResponseMetadata(ObjectRecord record, HttpWebResponse response)
	{
		ObjectProperties properties = ObjectResponseParsers.GetProperties(response);
		record.GetProperties().SetETag(properties.ETag ?? record.GetProperties().ETag);
		record.GetProperties().SetLastModified(properties.LastModified ?? record.GetProperties().LastModified);
		if (properties.Size > 0L)
		{
			record.GetProperties().SetSize(properties.Size);
		}
	}

	internal static RequestBuilder<EmptyResult> CreateCopyRequest(ICloudItem item, ObjectRecord record, Uri sourceUri, AccessCondition sourceCondition, AccessCondition destinationCondition, ObjectRequestOptions options)
	{
		CopyContext context = new CopyContext();
		context.SourceUri = sourceUri;
		context.SourceCondition = sourceCondition;
		context.DestinationCondition = destinationCondition;
		context.Destination = record;
		// The request targets the destination's URI. The source URI and both conditions live only
		// in the context, which supplies the build, header and parse delegates; the shared name oh
		// is resolved to the matching overload by each delegate type.
		RequestBuilder<EmptyResult> request = new RequestBuilder<EmptyResult>(context.Destination.GetUri());
		request.SetRequestOptions(options);
		request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.oh);
		request.SetHeaders = new Action<HttpWebRequest, OperationContext>(context.oh);
		request.SignRequest = new Action<HttpWebRequest, OperationContext>(item.Client.GetAuthenticationHandler().SignRequest);
		request.Authorizer = item.Client.GetAuthorizer();
		request.ParseResponse = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(context.oh);

		return request;
	}

	internal static RequestBuilder<Acl> CreateGetAclRequest(GoogleStorageClient client, Uri uri, AccessCondition condition, ObjectRequestOptions options, bool isWriteRequest)
	{
		AclRequestContext context = new AclRequestContext();
		context.IsWriteRequest = isWriteRequest;
		context.Condition = condition;
		// The builder is stored on the context before any delegate is bound, because
		// ParseAclResponse reads the body through this field rather than through its arguments.
		context.AclResult = new RequestBuilder<Acl>(uri);
		context.AclResult.SetRequestOptions(options);
		// The response body is kept for post-processing, and ParseAclResponse, set as
		// PostProcessResponse, deserializes the Acl from AclResult.ResponseStream.
		context.AclResult.RetrieveResponseStream = true;
		context.AclResult.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.BuildAclRequest);
		context.AclResult.SignRequest = new Action<HttpWebRequest, OperationContext>(client.GetAuthenticationHandler().SignRequest);
		context.AclResult.Authorizer = client.GetAuthorizer();
		context.AclResult.ParseResponse = DelegateCache.CachedAclParser ?? (DelegateCache.CachedAclParser = new Func<RequestBuilder<Acl>, HttpWebResponse, Exception, OperationContext, Acl>(DelegateCache.Instance.mw));
		context.AclResult.PostProcessResponse = new Func<RequestBuilder<Acl>, HttpWebResponse, Exception, OperationContext, Acl>(context.ParseAclResponse);

		return context.AclResult;
	}

	internal static RequestBuilder<string> CreateReadTextRequest(GoogleStorageClient client, Uri uri, AccessCondition condition, ObjectRequestOptions options, bool isWriteRequest)
	{
		ReadTextContext context = new ReadTextContext();
		context.Condition = condition;
		// As with the ACL read, the builder is stored on the context first, because ParseText
		// reads the body through Request.ResponseStream.
		context.Request = new RequestBuilder<string>(uri);
		context.Request.SetRequestOptions(options);
		context.Request.RetrieveResponseStream = true;
		context.Request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.BuildTextRequest);
		context.Request.SignRequest = new Action<HttpWebRequest, OperationContext>(client.GetAuthenticationHandler().SignRequest);
		context.Request.Authorizer = client.GetAuthorizer();
		context.Request.ParseResponse = DelegateCache.CachedTextParser ?? (DelegateCache.CachedTextParser = new Func<RequestBuilder<string>, HttpWebResponse, Exception, OperationContext, string>(DelegateCache.Instance.mw));
		context.Request.PostProcessResponse = new Func<RequestBuilder<string>, HttpWebResponse, Exception, OperationContext, string>(context.ParseText);

		return context.Request;
	}

	internal static RequestBuilder<EmptyResult> CreateSetAclRequest(GoogleStorageClient client, Uri uri, Acl acl, AccessCondition condition, ObjectRequestOptions options, bool includeAcl)
	{
		SetAclContext context = new SetAclContext();
		context.IncludeAcl = includeAcl;
		context.Condition = condition;
		context.Request = new RequestBuilder<EmptyResult>(uri);
		context.Request.SetRequestOptions(options);
		context.Request.RetrieveResponseStream = true;
		context.Request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.ng);
		context.Request.SignRequest = new Action<HttpWebRequest, OperationContext>(client.GetAuthenticationHandler().SignRequest);
		context.Request.Authorizer = client.GetAuthorizer();
		context.Request.ParseResponse = DelegateCache.CachedPropertiesParser ?? (DelegateCache.CachedPropertiesParser = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(DelegateCache.Instance.mx));
		// The ACL is serialized into memory up front and rewound to position 0, so the request
		// body is read from its first byte rather than from where WriteAcl left off.
		MemoryStream stream = new MemoryStream();
		AclSerializer.WriteAcl(stream, acl);
		stream.Position = 0L;
		context.Request.SourceStream = stream;
		context.Request.PostProcessResponse = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(context.ng);

		return context.Request;
	}

	internal static RequestBuilder<EmptyResult> CreateWriteTextRequest(GoogleStorageClient client, Uri uri, string text, AccessCondition condition, ObjectRequestOptions options)
	{
		WriteTextContext context = new WriteTextContext();
		context.Condition = condition;
		context.Request = new RequestBuilder<EmptyResult>(uri);
		context.Request.SetRequestOptions(options);
		context.Request.RetrieveResponseStream = true;
		context.Request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.nm);
		context.Request.SignRequest = new Action<HttpWebRequest, OperationContext>(client.GetAuthenticationHandler().SignRequest);
		context.Request.Authorizer = client.GetAuthorizer();
		context.Request.ParseResponse = DelegateCache.CachedEmptyParser ?? (DelegateCache.CachedEmptyParser = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(DelegateCache.Instance.my));
		MemoryStream stream = new MemoryStream();
		// Encoding.ASCII writes any non-ASCII character as '?', so "café" is sent as "caf?". The
		// final true leaves the MemoryStream open when the writer is disposed, and disposing
		// flushes the 512-char buffer, so all the text is in the stream before the rewind.
		using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII, 512, true))
		{
			writer.Write(text);
		}
		// The stream is rewound so the upload starts at the first byte written.
		stream.Position = 0L;
		context.Request.SourceStream = stream;
		context.Request.PostProcessResponse = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(context.nm);
		return context.Request;
	}

	internal static RequestBuilder<EmptyResult> CreateSetPropertiesRequest(ICloudItem item, ObjectRecord record, AccessCondition condition, ObjectRequestOptions options)
	{
		// The context holds the record and condition. Its oa overloads supply the build, header
		// and parse delegates, chosen by delegate type, and the request URI is the record's.
		DownloadContext context = new DownloadContext();
		context.Source = record;
		context.Condition = condition;
		RequestBuilder<EmptyResult> request = new RequestBuilder<EmptyResult>(context.Source.GetUri());
		request.SetRequestOptions(options);
		request.BuildRequest = new Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest>(context.oa);
		request.SetHeaders = new Action<HttpWebRequest, OperationContext>(context.oa);
		request.SignRequest = new Action<HttpWebRequest, OperationContext>(item.Client.GetAuthenticationHandler().SignRequest);
		request.Authorizer = item.Client.GetAuthorizer();
		request.ParseResponse = new Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult>(context.oa);
		return request;
	}

	[Serializable]
	private sealed partial class DelegateCache
	{
		/// <summary>
		/// Static slots for delegates without per-call state, each filled lazily by the factories
		/// above through the ?? assignment, and each bound to a method of the single Instance. The
		/// three EmptyResult parser slots share a type but are bound to different methods (mw, mx,
		/// my), so one cannot stand in for another.
		/// </summary>
		public static Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest> CachedRequestBuilder;
		public static Func<RequestBuilder<bool>, HttpWebResponse, Exception, OperationContext, bool> CachedExistsParser;
		public static Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult> CachedObjectParser;
		public static Func<RequestBuilder<Acl>, HttpWebResponse, Exception, OperationContext, Acl> CachedAclParser;
		public static Func<RequestBuilder<string>, HttpWebResponse, Exception, OperationContext, string> CachedTextParser;
		public static Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult> CachedPropertiesParser;
		public static Func<RequestBuilder<EmptyResult>, HttpWebResponse, Exception, OperationContext, EmptyResult> CachedEmptyParser;
		public static readonly DelegateCache Instance = new DelegateCache();
	}

	private sealed class AclRequestContext
	{
		public bool IsWriteRequest;
		public AccessCondition Condition;
		public RequestBuilder<Acl> AclResult;

		/// <summary>
		/// Passes the captured write flag and condition into HttpWebRequestFactory.GetAcl together
		/// with the URI, timeout and operation context.
		/// </summary>
		internal HttpWebRequest BuildAclRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
		{
			return HttpWebRequestFactory.GetAcl(uri, IsWriteRequest, timeout, Condition, operationContext);
		}

		/// <summary>
		/// Reads from the stored AclResult's ResponseStream rather than from its arguments, so
		/// AclResult must be assigned before the request runs.
		/// </summary>
		internal Acl ParseAclResponse(RequestBuilder<Acl> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
		{
			return AclSerializer.ReadAcl(AclResult.ResponseStream);
		}
	}

	private sealed partial class SetAclContext
	{
		public bool IncludeAcl;
		public AccessCondition Condition;
		public RequestBuilder<EmptyResult> Request;
	}

	private sealed class ReadTextContext
	{
		public AccessCondition Condition;
		public RequestBuilder<string> Request;

		/// <summary>
		/// Builds the request through HttpWebRequestFactory.GetCors with the captured condition.
		/// </summary>
		internal HttpWebRequest BuildTextRequest(Uri uri, RequestContext requestContext, int? timeout, OperationContext operationContext)
		{
			return HttpWebRequestFactory.GetCors(uri, timeout, Condition, operationContext);
		}

		/// <summary>
		/// Reads the whole body as one string from the stored Request's ResponseStream, using
		/// StreamReader's default decoding: UTF-8, unless a byte-order mark names another encoding.
		/// </summary>
		internal string ParseText(RequestBuilder<string> builder, HttpWebResponse response, Exception exception, OperationContext operationContext)
		{
			return new StreamReader(Request.ResponseStream).ReadToEnd();
		}
	}

	private sealed partial class WriteTextContext
	{
		public AccessCondition Condition;
		public RequestBuilder<EmptyResult> Request;
	}

	private sealed class RangeDownloadContext
	{
		/// <summary>
		/// RangeStart, RangeEnd and Length are nullable, so an unset value stays distinct from
		/// zero.
		/// </summary>
		public long? RangeStart;
		public long? RangeEnd;
		public AccessCondition Condition;
		public long Offset;
		public long? Length;
		public RequestBuilder<EmptyResult> Request;
		public bool VerifyChecksum;
		public ObjectRecord Source;
		public Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest> RequestBuilder;
	}

	private sealed partial class DownloadContext
	{
		public ObjectRecord Source;
		public AccessCondition Condition;
	}

	private sealed partial class ConditionContext
	{
		public AccessCondition Condition;
	}

	private sealed partial class CopyContext
	{
		public Uri SourceUri;
		public AccessCondition SourceCondition;
		public AccessCondition DestinationCondition;
		public ObjectRecord Destination;
	}
}
