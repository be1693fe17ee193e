/*
 * Wraps another retry policy and blocks retries for some HTTP failures. A WebException carrying an
 * HTTP response with status 300–499 other than 408, or with status 501 or 505, returns false with
 * zero delay. Every other case, including non-HTTP exceptions, goes to the wrapped policy.
 * Example: 404 returns false, while 408 and 503 are decided by the inner policy.
 */
using System;
using System.Net;
using JalvaDor.Framework.IO.RetryPolicies;

/// <summary>
/// Provides a wrapper for a retry policy implementation.
/// </summary>
sealed class HttpRetryPolicy : IRetryPolicy
{
	readonly IRetryPolicy retryPolicy;

	public HttpRetryPolicy (IRetryPolicy retryPolicy)
	{
		if (retryPolicy == null)
			throw new ArgumentNullException ("retryPolicy");

		this.retryPolicy = retryPolicy;
	}

	Func<Exception, bool> isRetriableException;
	public Func<Exception, bool> GetIsRetriableException {
		get { return isRetriableException; }
		set { isRetriableException = value; }
	}

	#region IRetryPolicy Members

	public bool ShouldRetry (int retryCounter, Exception exception, out TimeSpan delay)
	{
		delay = TimeSpan.Zero;

		var webException = exception as WebException;
		var resp = webException == null ? null : webException.Response as HttpWebResponse;
		if (resp != null) {
			int statusCode = (int)resp.StatusCode;
			if (statusCode >= 300 && statusCode < 500 && statusCode != (int)HttpStatusCode.RequestTimeout ||
			    statusCode == (int)HttpStatusCode.NotImplemented || statusCode == (int)HttpStatusCode.HttpVersionNotSupported)
				return false;
		}

		return retryPolicy.ShouldRetry (retryCounter, exception, out delay);
	}

	#endregion
}
