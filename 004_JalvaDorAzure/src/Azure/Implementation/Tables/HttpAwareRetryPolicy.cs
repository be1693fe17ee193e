/*
 * Wraps another retry policy and refuses retries for a set of HTTP status codes taken from a
 * WebException's response. Every other decision, including the delay, is passed to the wrapped
 * policy.
 */
using System;
using System.Net;

using JalvaDor.Framework.IO.RetryPolicies;

sealed class HttpAwareRetryPolicy : IRetryPolicy
{
	readonly IRetryPolicy _baseRetryPolicy;

	public HttpAwareRetryPolicy( IRetryPolicy baseRetryPolicy )
	{
		if ( baseRetryPolicy == null )
			throw new ArgumentNullException( nameof( baseRetryPolicy ) );

		_baseRetryPolicy = baseRetryPolicy;
	}

	Func<Exception, bool> _isRetriableException;
	public Func<Exception, bool> GetIsRetriableException
	{
		get
		{
			return _isRetriableException;
		}

		set
		{
			_isRetriableException = value;
		}
	}

	public bool ShouldRetry( int retryCount, Exception lastException, out TimeSpan delay )
	{
		delay = TimeSpan.Zero;

		var web = lastException as WebException;
		// Exceptions that are not WebException, or that carry no HTTP response, skip the status
		// check.
		var resp = web?.Response as HttpWebResponse;
		if ( resp != null )
		{
			int status = (int)resp.StatusCode;

			// 408 goes on to the base policy, while 501, 505 and any status from 300 to 499 return
			// false with a zero delay. For example, 404 stops retrying and 503 is passed to the
			// base policy.
			switch ( status )
			{
				case 408: // request timeout
					break;

				case 501:
				case 505: // the requested http version is not supported by the server
					return false;

				default:
					if ( status >= 300 && status < 500 )
						return false;
					break;
			}
		}

		return _baseRetryPolicy.ShouldRetry( retryCount, lastException, out delay );
	}
}
