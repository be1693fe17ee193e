// GoogleStorageClient and the helpers the surviving files call (missing from the first commit).
namespace JalvaDor.Google.Client
{
    using System;

    static class ArgumentGuard
    {
        public static void AssertNotNull(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void AssertNotNullOrEmpty(string name, string value)
        {
            AssertNotNull(name, value);
            if (value.Length == 0)
            {
                throw new ArgumentException("The argument must not be empty.", name);
            }
        }
    }

    /// <summary>Path-style addresses: {base}/{bucket}/{object}.</summary>
    static class UriHelpers
    {
        public static Uri Combine(Uri baseUri, string relative)
        {
            string left = baseUri.AbsoluteUri;
            if (!left.EndsWith("/"))
            {
                left += "/";
            }
            return new Uri(left + EscapePath(relative));
        }

        static string EscapePath(string path)
        {
            string[] segments = path.Split('/');
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = Uri.EscapeDataString(segments[i]);
            }
            return string.Join("/", segments);
        }

        /// <summary>The absolute URI of <paramref name="uri"/>: itself when absolute, else relative to the base.</summary>
        public static Uri BaseUriCombine(Uri baseUri, string uri)
        {
            Uri result;
            return Uri.TryCreate(uri, UriKind.Absolute, out result) ? result : Combine(baseUri, uri);
        }

        /// <summary>The object key (or prefix) part of a path-style URI, unescaped.</summary>
        public static string BaseUriCombine(Uri uri, bool usePathStyleUris, bool keepTrailingDelimiter)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            int slash = path.IndexOf('/');
            string key = slash < 0 ? string.Empty : path.Substring(slash + 1);
            return keepTrailingDelimiter ? key : key.TrimEnd('/');
        }

        /// <summary>The bucket name of a path-style URI.</summary>
        public static string GetAbsolutePath(Uri uri, bool usePathStyleUris)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            int slash = path.IndexOf('/');
            return slash < 0 ? path : path.Substring(0, slash);
        }

        /// <summary>The parent directory of an object or directory URI; null at the bucket's root.</summary>
        public static Uri GetParentUri(Uri uri, string delimiter, bool usePathStyleUris)
        {
            string key = BaseUriCombine(uri, usePathStyleUris, false);
            int last = key.LastIndexOf(delimiter, StringComparison.Ordinal);
            if (key.Length == 0 || last < 0)
            {
                return null;
            }
            string bucketUri = uri.GetLeftPart(UriPartial.Authority) + "/" + Uri.EscapeDataString(GetAbsolutePath(uri, usePathStyleUris));
            return Combine(new Uri(bucketUri), key.Substring(0, last + delimiter.Length));
        }
    }
}

namespace JalvaDor.Google.Client.Util
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using JalvaDor.Google.Client.Storage;

    /// <summary>The MD5 of the bytes that pass, base64-encoded (Content-MD5).</summary>
    sealed class Md5Hasher
    {
        readonly MD5 md5 = MD5.Create();

        public void Append(byte[] buffer, int offset, int count)
        {
            this.md5.TransformBlock(buffer, offset, count, null, 0);
        }

        public string GetMd5()
        {
            this.md5.TransformFinalBlock(new byte[0], 0, 0);
            return Convert.ToBase64String(this.md5.Hash);
        }
    }

    static class StreamHelper
    {
        /// <summary>Copies up to <paramref name="maxLength"/> bytes, hashing them on the way.</summary>
        public static void CopyStream(Stream source, Stream destination, long? maxLength, DateTime? expiryTime, bool calculateMd5, bool syncRead, OperationContext operationContext, Md5Hasher hasher)
        {
            var buffer = new byte[81920];
            long remaining = maxLength ?? long.MaxValue;
            int read;
            while (remaining > 0 && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining))) > 0)
            {
                if (expiryTime.HasValue && DateTime.Now > expiryTime.Value)
                {
                    throw new TimeoutException("The operation's maximum execution time has passed.");
                }
                if (calculateMd5 && hasher != null)
                {
                    hasher.Append(buffer, 0, read);
                }
                destination.Write(buffer, 0, read);
                remaining -= read;
            }
        }
    }
}

namespace JalvaDor.Google.Client.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using JalvaDor.Google.Client.Storage.Auth;
    using JalvaDor.Google.Client.Storage.Core.Auth;
    using JalvaDor.Google.Client.Storage.Data;
    using JalvaDor.Google.Client.Storage.RetryPolicies;

    /// <summary>The client of the Cloud Storage XML API (path-style addresses under <see cref="BaseUri"/>).</summary>
    public sealed class GoogleStorageClient
    {
        /// <summary>The public XML API endpoint.</summary>
        public static readonly Uri DefaultBaseUri = new Uri("https://storage.googleapis.com");

        /// <summary>The OAuth 2.0 scope the client asks for.</summary>
        public static readonly string[] OAuthScopes = { "https://www.googleapis.com/auth/devstorage.full_control" };

        readonly IAuthenticationHandler authenticationHandler;
        readonly RequestAuthorizer authorizer;

        public GoogleStorageClient(Uri baseUri, StorageCredentials credentials)
        {
            this.BaseUri = baseUri ?? DefaultBaseUri;
            this.Credentials = credentials;
            this.DefaultDelimiter = "/";
            this.RetryPolicy = new ExponentialRetry();
            this.authenticationHandler = new SharedKeyAuthenticator(SharedKeyCanonicalizer.Instance, credentials);
            if (credentials != null && credentials.AccessTokenProvider != null)
            {
                this.authorizer = new RequestAuthorizer(credentials.AccessTokenProvider);
            }
        }

        public Uri BaseUri { get; private set; }

        public StorageCredentials Credentials { get; private set; }

        /// <summary>The project whose buckets are listed and created (x-goog-project-id).</summary>
        public string ProjectId { get; set; }

        public string DefaultDelimiter { get; set; }

        public IRetryPolicy RetryPolicy { get; set; }

        public TimeSpan? ServerTimeout { get; set; }

        public TimeSpan? MaximumExecutionTime { get; set; }

        /// <summary>Buckets are addressed in the path ({base}/{bucket}/...).</summary>
        internal bool IsVirtualDirectoryStyleUri()
        {
            return true;
        }

        internal IAuthenticationHandler GetAuthenticationHandler()
        {
            return this.authenticationHandler;
        }

        internal RequestAuthorizer GetAuthorizer()
        {
            return this.authorizer;
        }

        public CloudBucket GetBucketReference(string bucketName)
        {
            ArgumentGuard.AssertNotNullOrEmpty("bucketName", bucketName);
            return new CloudBucket(bucketName, this);
        }

        /// <summary>The object a path-style URI ({base}/{bucket}/{key}) addresses.</summary>
        public CloudObject GetObjectFromUri(Uri uri)
        {
            string bucketName = UriHelpers.GetAbsolutePath(uri, this.IsVirtualDirectoryStyleUri());
            string key = UriHelpers.BaseUriCombine(uri, this.IsVirtualDirectoryStyleUri(), true);
            return new CloudObject(key, this.GetBucketReference(bucketName));
        }

        RequestBuilder<List<CloudBucket>> ListBucketsImpl(ObjectRequestOptions modOptions)
        {
            var builder = new RequestBuilder<List<CloudBucket>>(this.BaseUri);
            builder.SetRequestOptions(modOptions);
            builder.BuildRequest = (uri, context, timeout, operationContext) =>
            {
                HttpWebRequest request = HttpWebRequestFactory.Create(uri, "GET", timeout, null);
                if (!string.IsNullOrEmpty(this.ProjectId))
                {
                    request.Headers[Constants.HeaderConstants.ProjectId] = this.ProjectId;
                }
                return request;
            };
            builder.SignRequest = this.GetAuthenticationHandler().SignRequest;
            builder.Authorizer = this.GetAuthorizer();
            builder.ParseResponse = (cmd, response, exception, operationContext) =>
                XmlBucketsListParser.Parse(response.GetResponseStream()).Select(b => new CloudBucket(b.Key, b.Value, this)).ToList();
            return builder;
        }

        /// <summary>The buckets of the project.</summary>
        public IEnumerable<CloudBucket> ListBuckets(ObjectRequestOptions options = null, OperationContext operationContext = null)
        {
            ObjectRequestOptions modOptions = ObjectRequestOptions.ApplyDefaults(options, this);
            return AsyncResultFactory.ExecuteSync(this.ListBucketsImpl(modOptions), modOptions.RetryPolicy, operationContext);
        }
    }
}
