// The request context, errors, access conditions and retry policies of the client (missing from the first commit),
// written after WindowsAzure.Storage's, whose shape the surviving files follow.
namespace JalvaDor.Google.Client.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Xml.Linq;

    /// <summary>The context of one operation: the results of each of its requests.</summary>
    public sealed class OperationContext
    {
        public OperationContext()
        {
            this.RequestResults = new List<RequestResult>();
        }

        public IList<RequestResult> RequestResults { get; private set; }
    }

    /// <summary>The conditions a request is made under (If-Match, If-None-Match, If-Modified-Since, If-Unmodified-Since).</summary>
    public sealed class AccessCondition
    {
        public string IfMatchETag { get; set; }

        public string IfNoneMatchETag { get; set; }

        public DateTimeOffset? IfModifiedSinceTime { get; set; }

        public DateTimeOffset? IfNotModifiedSinceTime { get; set; }

        internal static void Apply(HttpWebRequest request, AccessCondition condition)
        {
            if (condition == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(condition.IfMatchETag))
            {
                request.Headers[HttpRequestHeader.IfMatch] = condition.IfMatchETag;
            }
            if (!string.IsNullOrEmpty(condition.IfNoneMatchETag))
            {
                request.Headers[HttpRequestHeader.IfNoneMatch] = condition.IfNoneMatchETag;
            }
            if (condition.IfModifiedSinceTime.HasValue)
            {
                request.IfModifiedSince = condition.IfModifiedSinceTime.Value.UtcDateTime;
            }
            if (condition.IfNotModifiedSinceTime.HasValue)
            {
                request.Headers[HttpRequestHeader.IfUnmodifiedSince] = condition.IfNotModifiedSinceTime.Value.UtcDateTime.ToString("R", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>The outcome of one HTTP request.</summary>
    public sealed class RequestResult
    {
        public int HttpStatusCode { get; set; }

        public StorageExtendedErrorInformation ExtendedErrorInformation { get; set; }
    }

    /// <summary>The service's error body: &lt;Error&gt;&lt;Code/&gt;&lt;Message/&gt;&lt;Details/&gt;&lt;/Error&gt;.</summary>
    public sealed class StorageExtendedErrorInformation
    {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public IDictionary<string, string> AdditionalDetails { get; set; }

        public static StorageExtendedErrorInformation ReadFromStream(Stream inputStream)
        {
            XElement error;
            try
            {
                error = XElement.Load(inputStream);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
            if (error.Name.LocalName != "Error")
            {
                return null;
            }
            var information = new StorageExtendedErrorInformation { AdditionalDetails = new Dictionary<string, string>() };
            foreach (XElement element in error.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "Code":
                        information.ErrorCode = element.Value;
                        break;
                    case "Message":
                        information.ErrorMessage = element.Value;
                        break;
                    default:
                        information.AdditionalDetails[element.Name.LocalName] = element.Value;
                        break;
                }
            }
            return information;
        }
    }

    /// <summary>A failed request, with what the service answered.</summary>
    [Serializable]
    public class StorageException : Exception
    {
        public StorageException(RequestResult res, string message, Exception inner)
            : base(message, inner)
        {
            this.RequestInformation = res;
        }

        public RequestResult RequestInformation { get; private set; }
    }

    /// <summary>The result of a request that returns nothing.</summary>
    public sealed class EmptyResult
    {
    }

    /// <summary>The base of the per-request options.</summary>
    public abstract class RequestOptions
    {
    }

    /// <summary>A query string being built for a request.</summary>
    public sealed class RequestContext
    {
        readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            this.parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public Uri AddToUri(Uri uri)
        {
            if (this.parameters.Count == 0)
            {
                return uri;
            }
            var query = new System.Text.StringBuilder();
            foreach (var parameter in this.parameters)
            {
                query.Append(query.Length == 0 ? string.Empty : "&");
                query.Append(Uri.EscapeDataString(parameter.Key));
                if (parameter.Value != null)
                {
                    query.Append('=').Append(Uri.EscapeDataString(parameter.Value));
                }
            }
            var builder = new UriBuilder(uri);
            builder.Query = string.IsNullOrEmpty(builder.Query) ? query.ToString() : builder.Query.Substring(1) + "&" + query;
            return builder.Uri;
        }
    }
}

namespace JalvaDor.Google.Client.Storage.RetryPolicies
{
    using System;
    using System.Net;

    /// <summary>Decides whether a failed request is tried again, and after what pause.</summary>
    public interface IRetryPolicy
    {
        IRetryPolicy CreateInstance();

        bool ShouldRetry(int currentRetryCount, int statusCode, Exception lastException, out TimeSpan retryInterval, OperationContext operationContext);
    }

    /// <summary>Never retries.</summary>
    public sealed class NoRetry : IRetryPolicy
    {
        public IRetryPolicy CreateInstance()
        {
            return new NoRetry();
        }

        public bool ShouldRetry(int currentRetryCount, int statusCode, Exception lastException, out TimeSpan retryInterval, OperationContext operationContext)
        {
            retryInterval = TimeSpan.Zero;
            return false;
        }
    }

    /// <summary>Retries timeouts, server errors and lost connections, with pauses growing as powers of two.</summary>
    public sealed class ExponentialRetry : IRetryPolicy
    {
        static readonly TimeSpan DefaultDeltaBackoff = TimeSpan.FromSeconds(4);
        static readonly TimeSpan MaxBackoff = TimeSpan.FromSeconds(120);
        readonly TimeSpan deltaBackoff;
        readonly int maximumAttempts;

        public ExponentialRetry()
            : this(DefaultDeltaBackoff, 3)
        {
        }

        public ExponentialRetry(TimeSpan deltaBackoff, int maxAttempts)
        {
            this.deltaBackoff = deltaBackoff;
            this.maximumAttempts = maxAttempts;
        }

        public IRetryPolicy CreateInstance()
        {
            return new ExponentialRetry(this.deltaBackoff, this.maximumAttempts);
        }

        public bool ShouldRetry(int currentRetryCount, int statusCode, Exception lastException, out TimeSpan retryInterval, OperationContext operationContext)
        {
            retryInterval = TimeSpan.Zero;
            if (currentRetryCount >= this.maximumAttempts)
            {
                return false;
            }
            if (statusCode != 0 && statusCode != (int)HttpStatusCode.RequestTimeout && statusCode != 429 &&
                (statusCode < 500 || statusCode == (int)HttpStatusCode.NotImplemented || statusCode == (int)HttpStatusCode.HttpVersionNotSupported))
            {
                return false;
            }
            double pause = (Math.Pow(2, currentRetryCount) - 1) * this.deltaBackoff.TotalMilliseconds;
            retryInterval = TimeSpan.FromMilliseconds(Math.Min(pause, MaxBackoff.TotalMilliseconds));
            return true;
        }
    }
}
